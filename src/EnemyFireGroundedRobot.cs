/*
 * Holds health and death handling for a walking robot whose movement and shooting are driven by
 * EnemyRobotShooter and EnemyRobotMover. Components are cached in OnEnable and the Animator in
 * Start. ReduceEnemyHealth ignores hits once dead. The first hit that takes health to zero or
 * below stops shooting and fires the Dead trigger on the mover's animator, then disables the mover
 * and navigation agent, calls GameManager.CheckDelayUpdate, makes the rigidbody non-kinematic and
 * hides the minimap marker. When an Animator was found, the object is destroyed 2.5 seconds later.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Enemy firing grounded script.
/// </summary>
public class EnemyFireGroundedRobot : MonoBehaviour
{
    public float enemyHealth;

    [HideInInspector]
    public Animator anim;

    public GameObject mainCanvas;

    public Slider healthSlider;

    public GameObject blast;

    private AudioSource audioSource;

    public bool dead;

    bool triggerAnime = true;

    EnemyRobotShooter eRS;

    public int destroyPoints;

    Rigidbody rb;

    [HideInInspector]
    public Transform ragdollDummy;

    [HideInInspector]
    public SkinnedMeshRenderer[] meshToDisable;

    public bool lockToY=true;

    void OnEnable()
    {
        eRS = GetComponent<EnemyRobotShooter>();

        audioSource = GetComponent<AudioSource>();

        rb = GetComponent<Rigidbody>();
    }

    // Use this for initialization
    void Start()
    {
        anim = GetComponent<Animator>();
    }

    public void ReduceEnemyHealth(float damage)
    {

        if (!dead)
        {
            enemyHealth -= damage;

            healthSlider.value = enemyHealth;

            if (enemyHealth <= 0)
            {
                dead = true;

                mainCanvas.SetActive(false);

                eRS.eRM.animator.SetBool("Shoot", false);

                eRS.eRM.animator.SetTrigger("Dead");

                eRS.eRM.enabled = false;

                eRS.agent.enabled = false;

                GameManager.instance.CheckDelayUpdate();

                rb.isKinematic = false;
                GetComponent<bl_MiniMapItem>().HideItem();

                if (anim)
                {
                    Invoke("DisableComplete", 2.5f);
                }
            }
        }
    }

    void DisableComplete()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Turns off the sphere collider and destroys the object one second later.
    /// </summary>
    void Disable()
    {
        GetComponent<SphereCollider>().enabled = false;

        Destroy(gameObject, 1f);
    }
}
