using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Enemy damage script.
/// </summary>
public class EnemyDamage : MonoBehaviour
{
    public float enemyHealth;

    public GameObject mainCanvas;

    public Slider healthSlider;

    public GameObject blast;

    public bool useBlastOnDeath;

    bool dead;

    public void ReduceEnemyHealth(float damage)
    {
        enemyHealth -= damage;

        healthSlider.value = enemyHealth;

        // Health is clamped to 0 so the slider does not read below zero; the dead flag makes the
        // death sequence run once.
        if (enemyHealth <= 0 && !dead)
        {
            dead = true;

            enemyHealth = 0;

            mainCanvas.SetActive(false);

            if (useBlastOnDeath)
            {
                var i = Instantiate(blast, transform.position, transform.rotation);

                Destroy(i, 2f);
            }

            GetComponent<bl_MiniMapItem>().HideItem();

            // The 0.5 s delay lets the blast spawn before the enemy is removed.
            Destroy(gameObject,0.5f);
        }
    }
}
