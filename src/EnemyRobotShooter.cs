/*
 * Runs a robot enemy's patrol, chase and shooting through a NavMeshAgent and the Animator held by
 * EnemyRobotMover, with EnemyFireGroundedRobot holding its health and dead state. Start copies the
 * scene's enemy waypoints and schedules WalkingWayPoints every half second and a reload cycle
 * every six seconds. Until OnTriggerEnter sets a target the robot walks between random waypoints;
 * after that WalkingWayPoints hands over to AttackPlayer, which sets the StartWalk and Shoot
 * flags. FixedUpdate fires bullets while Shoot is on.
 */
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Enemy robot shooter.
/// </summary>
public class EnemyRobotShooter : MonoBehaviour
{
    /// <summary>
    /// Waypoints transform in scene.
    /// </summary>
    [System.Serializable]
    public class WayPoints
    {
        public Transform[] wP;
    }

    [SerializeField]
    public WayPoints wayPoint;

    public GameObject bulletParticle;

    public Transform bulletSpawnPoint;

    public float bulletSpeed;

    private int random;

    public Transform targetOther;

    public Transform playerTarget;

    [HideInInspector]
    public  NavMeshAgent agent;

    [HideInInspector]
    public EnemyRobotMover eRM;

    [HideInInspector]
    public bool isTarget;

    private bool once;

    public EnemyFireGroundedRobot eFG;

    public float bulletRate;

    public float nextFireTime;

    public float fireRateSound;

    public AudioClip gunSound;

    private AudioSource _audioSource;

    public bool isShoot;

    public bool isWalker;

    private SphereCollider sphereColl;

    public Transform spine;

    public bool hide;

    public bool isOnGround;

    // Use this for initialization
    void Start()
    {
        agent = GetComponent<NavMeshAgent>();

        eRM = GetComponent<EnemyRobotMover>();

        eFG = GetComponent<EnemyFireGroundedRobot>();

        _audioSource = GetComponent<AudioSource>();

        sphereColl = GetComponent<SphereCollider>();

        // The waypoint array is rebuilt from the children of GameManager.enemyWayPoints in child
        // order, replacing anything assigned in the Inspector.
        wayPoint.wP = new Transform[GameManager.instance.enemyWayPoints.childCount];

        for (int i = 0; i < wayPoint.wP.Length; i++)
        {
            wayPoint.wP[i] = GameManager.instance.enemyWayPoints.GetChild(i);
        }

        // Movement decisions run on this half-second timer rather than every frame. DelayForReload
        // starts after seven seconds and repeats every six.
        InvokeRepeating("WalkingWayPoints", 2, 0.5f);

        if (shooting)
        {
            InvokeRepeating("DelayForReload", 7, 6);
        }
    }

    bool shooting=true;

    public bool sphereOnce=true;

    // Update is called once per frame
    public void FixedUpdate()
    {
        if (!eRM.animator.GetBool("StartWalk"))
        {
            transform.LookAt(new Vector3(playerTarget.position.x, transform.position.y, playerTarget.position.z));

            // Aiming the spine is skipped when the agent's stopping distance is exactly 20.
            if (agent.stoppingDistance != 20)
                spine.LookAt(playerTarget.position);
        }

        if (eRM.animator.GetBool("Shoot"))
        {
            // As in the grounded shooter, nextFireTime ends at now plus bulletRate and the test
            // adds bulletRate again, so shots come about twice bulletRate apart.
            if (Time.time > nextFireTime + bulletRate)
            {
                nextFireTime = Time.time;

                EnemyShoot();

                nextFireTime += bulletRate;
            }
        }
    }

    public void WalkingWayPoints()
    {
        // The early returns run in this order: dead or game over stops everything, a pause only
        // drops Shoot, a missing agent stops, an acquired target switches to AttackPlayer, and a
        // robot that is not on the ground does nothing.
        if (eFG.dead || GameManager.instance.gameOver)
        {
            return;
        }

        if (GameManager.instance.gamePaused)
        {

            eRM.animator.SetBool("Shoot", false);

            return;
        }

        if (!agent)
        {
            return;
        }

        if (isTarget)
        {
            AttackPlayer();

            return;
        }

        if (!isOnGround)
        {
            return;
        }

        // Both flags are cleared before the waypoint and isWalker checks, so a non-walker without
        // a target stays idle.
        eRM.animator.SetBool("Shoot", false);
        eRM.animator.SetBool("StartWalk", false);

        if (wayPoint.wP.Length <= 0)
            return;

        if (!isWalker)
        {
            return;
        }

        agent.acceleration = 8;

        eRM.animator.SetBool("StartWalk", true);

        agent.speed = 4;

        if (agent.isOnNavMesh)
        {
            agent.SetDestination(wayPoint.wP[random].position);
        }

        // Within 25 units of the current waypoint a new random index is drawn. For example, with
        // waypoints 0 to 3 and current index 2, it rerolls until it gets 0, 1 or 3.
        if (Vector3.Distance(transform.position, wayPoint.wP[random].position) < 25)
        {
            int randomTemp = random;

            random = Random.Range(0, wayPoint.wP.Length);

            // With two or more waypoints the reroll ends only on a different index; a single
            // waypoint is kept.
            while (random == randomTemp && wayPoint.wP.Length > 1)
            {
                random = Random.Range(0, wayPoint.wP.Length);
            }

            if (agent.isOnNavMesh)
            {
                agent.SetDestination(wayPoint.wP[random].position);
            }
        }
        else
        {
            if (agent.isOnNavMesh)
            {
                agent.SetDestination(wayPoint.wP[random].position);
            }
        }
    }

    public void AttackPlayer()
    {

        if (GameManager.instance.gameOver)
        {

            return;
        }

        if (eRM.animator.GetBool("Electricuted"))
        {
            return;
        }

        if (GameManager.instance.gamePaused)
        {
            eRM.animator.SetBool("Shoot", false);

            return;
        }

        if (eRM.animator.GetBool("Reload"))
        {
            eRM.animator.SetBool("Shoot", false);

            return;
        }

        // When the player is above height 50 the robot does not chase: walkers halt and drop the
        // sphere collider, and a living robot stands still and shoots.
        if (playerTarget.position.y > 50)
        {
            if (isWalker)
            {
                GetComponent<SphereCollider>().enabled = false;

                if (agent.isOnNavMesh)
                {
                    agent.isStopped = true;
                    agent.acceleration = 100;

                }
            }

            if (eFG.enemyHealth > 0)
            {
                eRM.animator.SetBool("StartWalk", false);

                eRM.animator.SetFloat("Move", 0);

                if (shooting)
                {
                    eRM.animator.SetBool("Shoot", true);
                }
            }
        }
        else if (Vector3.Distance(transform.position, playerTarget.position) > agent.stoppingDistance + 5)
        {
            // This branch runs beyond stoppingDistance + 5, and the stop-and-shoot branch below
            // runs under stoppingDistance + 4.5. With stoppingDistance 10 the robot chases past 15
            // units, shoots under 14.5, and between the two keeps whatever it was already doing.
            GetComponent<SphereCollider>().enabled = true;

            eRM.animator.SetBool("Shoot", false);

            if (isWalker)
            {
                if (agent.isOnNavMesh)
                {
                    agent.SetDestination(playerTarget.position);

                    agent.isStopped = false;
                }

                eRM.animator.SetBool("StartWalk", true);

                eRM.animator.SetFloat("Move", 1);

                agent.speed = 15;

                agent.acceleration = 8;
            }
        }
        else if (Vector3.Distance(transform.position, playerTarget.position) < agent.stoppingDistance + 4.5)
        {
            if (isWalker)
            {
                GetComponent<SphereCollider>().enabled = false;

                if (agent.isOnNavMesh)
                {
                    agent.isStopped = true;
                    agent.acceleration = 50;
                }
            }

            if (eFG.enemyHealth > 0)
            {
                eRM.animator.SetBool("StartWalk", false);

                eRM.animator.SetFloat("Move", 0);

                if (shooting)
                {
                    eRM.animator.SetBool("Shoot", true);
                }
            }
        }

        if (GameManager.instance.gameOver)
        {
            eRM.animator.SetBool("Shoot", false);
        }
    }

    void DelayForReload()
    {
        // Reload is attempted 1 to 4 seconds after each six-second tick, and it only takes effect
        // while Shoot is on.
        float time = Random.Range(1f, 4f);

        Invoke("Reload", time);
    }

    void Reload()
    {
        if (eRM.animator.GetBool("Shoot"))
        {
            // Clearing shooting stops AttackPlayer from turning Shoot back on, and the Reload flag
            // makes it return early. ResetReloading restores both three seconds later and
            // re-evaluates the attack.
            shooting = false;

            eRM.animator.SetBool("Shoot", false);

            eRM.animator.SetBool("Reload", true);

            Invoke("ResetReloading", 3f);
        }
    }

    void ResetReloading()
    {
        shooting = true;

        eRM.animator.SetBool("Reload", false);

        AttackPlayer();
    }

    void OnTriggerEnter(Collider coll)
    {
        if (coll.tag == "CharPlayer")
        {
            isTarget = true;

            playerTarget = coll.transform;

            // Starting three seconds after this, the target is replaced every three seconds with
            // the first child of GameManager's active player.
            InvokeRepeating("CheckIfTargetChanged", 3, 3);

            if (coll.GetComponent<PlayerController>())
            {
                GetComponent<SphereCollider>().enabled = false;
            }
        }

        else if (targetOther)
        {
            // Any other collider entering the trigger makes targetOther the target, if one is
            // assigned.
            playerTarget = targetOther;

            isTarget = true;
        }
    }

    void CheckIfTargetChanged()
    {
        playerTarget = GameManager.instance.activePlayer.transform.GetChild(0);
    }

    public void EnemyShoot()
    {
        if (!eFG.dead)
        {
            // The bullet starts with the prefab's own rotation and is then turned to face
            // playerTarget.
            GameObject g = Instantiate(bulletParticle, bulletSpawnPoint.position, bulletParticle.transform.rotation);

            g.transform.LookAt(playerTarget);

            _audioSource.PlayOneShot(gunSound);
        }
    }

    public void DisableThings()
    {
        agent.enabled = false;

        GetComponent<Rigidbody>().isKinematic = false;

        GetComponent<Rigidbody>().AddForce(-transform.forward * 5, ForceMode.Impulse);

        GetComponent<Rigidbody>().AddForce(transform.up * 5, ForceMode.Impulse);

        // 500 damage is applied so that EnemyFireGroundedRobot runs its death sequence, unless
        // health is above 500 or the robot is already dead.
        eFG.ReduceEnemyHealth(500f);
    }
}
