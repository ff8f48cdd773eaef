/*
 * Drives a stationary enemy that, while the player is in range, turns to face the active player,
 * fires bullet prefabs and plays a gun sound on separate timers, and switches a shooting animation
 * on and off as the player enters and leaves range. Each frame Update takes the target from
 * GameManager and keeps the health canvas facing it; once the game is over it only stops the
 * animation. ReduceEnemyHealth lowers health and updates the slider on every hit. On the first
 * drop to zero or below it triggers the death animation if there is an Animator, disables the
 * capsule or box collider, detaches from the parent, hides the minimap marker, optionally spawns a
 * blast, and schedules destruction.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Enemy firing grounded script.
/// </summary>
public class EnemyFireGrounded : MonoBehaviour
{
    public GameObject bullet;

    public Transform bulletSpawnLocation;

    public float fireRate;

    public float fireRateSound;

    public AudioClip gunSound;

    public float maxRange;

    public float enemyHealth;

    public GameObject mainCanvas;

    public Slider healthSlider;

    public GameObject blast;

    public bool useBlastOnDeath;

    bool startFire;

    float nextFireTime;

    float nextFireTimeSound;

    Transform target;

    Vector3 playerPos;

    bool isInRange;

    bool dead;

    public float destroyEnemyAfterDeathIn=3f;

    public bool lockToYaxis=true;

    private AudioSource audioSource;

    private Animator anime;

    // Use this for initialization
    void Start()
    {

        audioSource = GetComponent<AudioSource>();

        anime = GetComponent<Animator>();  
    }

    bool triggerAnime=true;

    // Update is called once per frame
    void Update()
    {
        if (GameManager.instance.activePlayer)
            target = GameManager.instance.activePlayer.transform;

        if (GameManager.instance.gameOver)
        {
            StopAnimation();

            return;
        }

        mainCanvas.transform.LookAt(target);

        playerPos = target.position - transform.position;

        // maxRange is compared with the squared distance, so it is in squared units: a value of
        // 2500 lets the enemy engage up to 50 units away.
        if (playerPos.sqrMagnitude < maxRange)
        {
            isInRange = true;
        }
        else
        {
            isInRange = false;
        }

        if (!isInRange)
            StopAnimation();
       
        if (!isInRange || dead)
        {
            return;
        }

        transform.LookAt(target);

        if (lockToYaxis)
        {
            transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
        }

        // nextFireTime ends up as now plus fireRate, and the test adds fireRate again, so shots
        // come about twice fireRate apart. For example, with fireRate 1 a shot at t=5 stores 6,
        // and the next shot fires once t passes 7. The sound timer below works the same way with
        // fireRateSound.
        if (Time.time > nextFireTime + fireRate)
        {
            nextFireTime = Time.time;

            Instantiate(bullet, bulletSpawnLocation.position, bulletSpawnLocation.rotation);

            nextFireTime += fireRate;
        }

        if (Time.time > nextFireTimeSound + fireRateSound)
        {
            nextFireTimeSound = Time.time;

            if (audioSource)
            {
                audioSource.PlayOneShot(gunSound);
            }

            nextFireTimeSound += fireRateSound;
        }
              
        // triggerAnime lets StartAnimation run only once for each stretch the player stays in
        // range; StopAnimation sets it again.
        if (triggerAnime)
        {
            triggerAnime = false;

            StartAnimation();
        }

    }

    public void ReduceEnemyHealth(float damage)
    {
        enemyHealth -= damage;

        healthSlider.value = enemyHealth;

        if (enemyHealth <= 0 && !dead)
        {
            dead = true;

            if (anime)
            {
                anime.SetTrigger("EnemyDead");
            }

            mainCanvas.SetActive(false);

            if (GetComponent<CapsuleCollider>())
                GetComponent<CapsuleCollider>().enabled = false;
            else if (GetComponent<BoxCollider>())
                GetComponent<BoxCollider>().enabled = false;

            transform.parent = null;

            GetComponent<bl_MiniMapItem>().HideItem();

            if (useBlastOnDeath)
            {
                GameObject g = Instantiate(blast, transform.position, transform.rotation);

                Destroy(g, 2f);
            }

            Destroy(gameObject, destroyEnemyAfterDeathIn);
        }
    }

    private void StartAnimation()
    {
        startFire = true;

        if (anime)
        {
            anime.SetBool("EnemyShoot", true);
        }
    }

    private void StopAnimation()
    {
        startFire = false;

        if (anime)
        {
            anime.SetBool("EnemyShoot", false);
        }

        triggerAnime = true;
    }
}
