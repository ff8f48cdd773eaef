/*
 * Controls a hovering enemy that aims at the active player and fires rockets from its first weapon
 * pivot when the player is in range. FixedUpdate refreshes the target, turns the first child and
 * the health canvas toward it, and stores the offset that Update uses for the squared-distance
 * range check. FireMissile limits shots with a countdown reload. ReduceEnemyHeliHealth lowers
 * health and updates the slider, running the death sequence only once.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Enemy heli shooting.
/// </summary>
public class EnemyHeliShooter : MonoBehaviour
{
    public GameObject rocket;

    public float RocketReloadTime;

    public GameObject[] WeaponsPivot;

    public float maxRange;

    [HideInInspector]
    public Transform target;

    private Transform pivot;

    private GameObject _heli;

    private Vector3 playerPos;

    private bool dead;

    private float _curRocketReload;

    private bool _rightRocketSide = true;

    private bool isInRange;

    public GameObject mainCanvas;

    public Slider healthSlider;

    public GameObject blast;

    public bool useBlastOnDeath;

    public float heliHealth=50;

    void Awake()
    {
    }

    void FixedUpdate()
    {
        target = GameManager.instance.activePlayer.transform;

        transform.GetChild(0).LookAt(target);

        mainCanvas.transform.LookAt(target);

        playerPos = target.position - transform.position;

        
    }

    // Update is called once per frame
    void Update()
    {
        // _curRocketReload counts down in seconds, and FireMissile fires only once it has reached
        // zero or below.
        if (_curRocketReload > 0)
            _curRocketReload -= Time.deltaTime;
        
        if (playerPos.sqrMagnitude < maxRange)
        {
            isInRange = true;
        }
        else
        {
            isInRange = false;
        }

        if (isInRange && !dead)
        {
            FireMissile();
        }
    }

    void FireMissile()
    {
        if (_curRocketReload <= 0)
        {
            pivot = WeaponsPivot[0].transform;

            RaycastHit hit;

            if (Physics.Raycast(pivot.position, pivot.forward, out hit))
            {
                // The rocket spawns after a delay of 0.018 seconds per unit of distance to the
                // raycast hit, so a point 100 units away gives 1.8 seconds. If the ray hits
                // nothing, no rocket is launched.
                StartCoroutine(RocketFlight(hit.point, hit.collider.gameObject, Vector3.Distance(pivot.position, hit.point) * 0.018f));
            }

            // The reload restarts whether or not the ray hit, so a miss still costs a full
            // RocketReloadTime.
            _curRocketReload = RocketReloadTime;
        }
    }

    IEnumerator RocketFlight(Vector3 point, GameObject target, float time)
    {
        yield return new WaitForSeconds(time);

        Instantiate(rocket, WeaponsPivot[0].transform.position, WeaponsPivot[0].transform.rotation);
    }

    public void ReduceEnemyHeliHealth(float damage)
    {
        heliHealth -= damage;

        healthSlider.value = heliHealth;

        // Health is clamped to 0 on death, and the marker is hidden before removal; the dead flag
        // makes this run once.
        if (heliHealth <= 0 && !dead)
        {
            dead = true;

            heliHealth = 0;

            mainCanvas.SetActive(false);

            if (useBlastOnDeath)
            {
                var i = Instantiate(blast, transform.position, transform.rotation);

                Destroy(i, 2f);
            }

            GetComponent<bl_MiniMapItem>().HideItem();

            Destroy(gameObject,0.5f);
        }
    }
}
