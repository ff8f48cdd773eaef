using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using UnityStandardAssets.Cameras;
using UnityStandardAssets.Characters.ThirdPerson;
using UnityStandardAssets.Utility;
using UnityStandardAssets.Vehicles.Aeroplane;

/// <summary>
/// The two scenes, built as Unity would load them: GameObjects with the game's components and the field
/// values that the scenes hold. Public so that tests load the same scenes; each load sets the references
/// below anew.
/// </summary>
public static class Scenes
{
    public static MainMenu menu;
    public static GameManager manager;
    public static UIManager ui;
    public static GameObject robot, ship, plane;
    public static GameObject[] cars = new GameObject[2];
    public static EnemyFireGrounded turret;
    public static EnemyDamage target;
    public static EnemyHeliShooter[] helis = new EnemyHeliShooter[2];
    public static EnemyRobotShooter[] robots = new EnemyRobotShooter[5];

    public static void Register()
    {
        Engine.RegisterScene("MainMenu", Menu);
        Engine.RegisterScene("GamePlay", GamePlay);
    }

    static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, z);
        go.SetActive(active);
        return go;
    }

    static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component, new() =>
        Obj(name, parent, active: active).AddComponent<T>();

    static void Menu()
    {
        menu = Obj("MainMenu").AddComponent<MainMenu>();
        menu.gameObject.AddComponent<AudioSource>();
        menu._audioClip = new[] { new AudioClip { name = "click" }, new AudioClip { name = "back" } };
        menu.mainMenuScreens = new[] { Obj("MainScreen"), Obj("LevelSelectionScreen"), Obj("LoadingScreen") };
        Transform selection = menu.mainMenuScreens[1].transform;
        menu.levelPages = Obj("LevelPages", selection).transform;
        menu.levelBtns = new GameObject[8];
        for (int i = 0; i < 8; i++)
        {
            if (i % 2 == 0)
                Obj("Page" + (i / 2 + 1), menu.levelPages, active: false);
            menu.levelBtns[i] = Obj("Level" + (i + 1), menu.levelPages.GetChild(i / 2));
            menu.levelBtns[i].AddComponent<Button>().interactable = false;
            for (int s = 1; s <= 3; s++)
                Obj("Star" + s, menu.levelBtns[i].transform, active: false);
        }
        menu.prevPageBtn = Add<Button>("PrevPage", selection);
        menu.prevPageBtn.interactable = false;
        menu.nextPageBtn = Add<Button>("NextPage", selection);
        menu.rewardTxt = Add<Text>("PointsText", menu.mainMenuScreens[0].transform);
        menu.roboTransformations = Obj("MenuRobot");
        menu.roboTransformations.AddComponent<MainMenuTransformation>();
    }

    static void GamePlay()
    {
        manager = Obj("GameManager").AddComponent<GameManager>();
        manager.gameObject.AddComponent<AudioSource>();
        ui = manager.gameObject.AddComponent<UIManager>();
        ui.storyPanel = Obj("StoryPanel", active: false);
        ui.instructionsPanel = Obj("InstructionsPanel", active: false);
        ui.winPanel = Obj("WinPanel", active: false);
        ui.losePanel = Obj("LosePanel", active: false);
        manager.gameObject.AddComponent<LevelTimer>().timerText = Add<Text>("TimerText");
        manager.playerHealth = 100;
        manager.playerHealthSlider = Obj("HealthBar", active: false);
        manager.HealthSlider = Add<Slider>("HealthSlider", manager.playerHealthSlider.transform);
        manager.HealthSlider.value = 100;
        manager.levelnoText = Add<Text>("LevelText");
        manager.miniMap = Add<bl_MiniMap>("MiniMap");
        manager.rcc_cam = Add<RCC_Camera>("CarCamera", active: false).gameObject;
        manager.robot_cam = Add<SmoothFollow>("RobotCamera").gameObject;
        manager.ship_cam = Obj("ShipCamera", active: false);
        manager.plane_cam = Add<AutoCam>("PlaneCamera", active: false).gameObject;
        manager.controllers = new[] { Obj("RobotControls"), Obj("CarControls", active: false), Obj("ShipControls", active: false), Obj("PlaneControls", active: false) };
        manager.robotJoystick = Joystick("RobotJoystick", true);
        manager.planeJoystick = Joystick("PlaneJoystick", false);
        string[] forms = { "RobToFord", "FordToRob", "RobToGTR", "GTRToRob" };
        manager.transformations = new Transform[4];
        for (int i = 0; i < 4; i++)
            manager.transformations[i] = Add<Animator>(forms[i] + "Model", active: false).transform;
        manager.robToFordBtn = Obj("RobToFordButton");
        manager.fordToRobBtn = Obj("FordToRobButton");
        manager.robToGTRBtn = Obj("RobToGTRButton");
        manager.gtrToRobBtn = Obj("GTRToRobButton");
        manager.blast = Engine.Prefab(Obj("Blast"));
        manager.enemyWayPoints = Obj("EnemyWayPoints").transform;
        Obj("Point1", manager.enemyWayPoints, 80, 0, 30);
        Obj("Point2", manager.enemyWayPoints, 80, 0, -30);
        Obj("Point3", manager.enemyWayPoints, 110, 0, 0);
        manager.levels = Obj("Levels");

        EnemyBulletMover bullet = Projectile<EnemyBulletMover>("Bullet");
        bullet.Lifetime = 3;
        bullet.damage = 2;
        EnemyMissileMover missile = Projectile<EnemyMissileMover>("Missile");
        missile.Lifetime = 4;
        missile.damage = 10;
        missile.collisionEffect = Engine.Prefab(Obj("MissileImpact"));

        // Level 1: robot, car, ship, plane, then the robot again; each objective ends with an enemy
        // robot's death, the first with a transformation after its child step.
        LevelStats one = Level("Level1", 300, true);
        robot = Obj("Robot", one.transform, active: false);
        robot.tag = "CharPlayer";
        robot.AddComponent<ThirdPersonUserControl>();
        robot.AddComponent<Animator>();
        robot.AddComponent<BoxCollider>().size = new Vector3(2, 4, 2);
        PlayerController player = robot.AddComponent<PlayerController>();
        player.dummyUperRotation = Obj("UpperBody", robot.transform, 0, 1.5f, 0).transform;
        Obj("CameraPoint", player.dummyUperRotation, 0, 2, -6);
        cars[0] = Car(one.transform);
        ship = Obj("Ship", one.transform, 0, 0, -40, false);
        ship.AddComponent<ShipMovement>();
        Obj("Deck", ship.transform);
        plane = Obj("Plane", one.transform, 0, 30, 0, false);
        plane.AddComponent<AeroplaneController>();
        AeroplaneAudio planeAudio = plane.AddComponent<AeroplaneAudio>();
        planeAudio.m_WindSoundSource = plane.AddComponent<AudioSource>();
        planeAudio.m_EngineSoundSource = plane.AddComponent<AudioSource>();
        plane.AddComponent<AeroplaneUserControl4Axis>().enabled = false;
        plane.AddComponent<Rigidbody>().isKinematic = true;
        Obj("CameraTarget", plane.transform);
        Obj("Propeller", plane.transform, active: false);
        one.objVehicles = new[] { robot.transform, cars[0].transform, ship.transform, plane.transform, robot.transform };
        one.objectives = Objectives(one, 5);
        Obj("TransformStep", one.objectives[0], active: false);

        turret = Obj("Turret", one.transform, 0, 0, 30).AddComponent<EnemyFireGrounded>();
        turret.bullet = bullet.gameObject;
        turret.bulletSpawnLocation = Obj("Muzzle", turret.transform, 0, 1, 2).transform;
        turret.fireRate = turret.fireRateSound = 0.5f;
        turret.gunSound = new AudioClip { name = "turret gun" };
        turret.maxRange = 2500;
        turret.enemyHealth = 100;
        turret.mainCanvas = Canvas(turret.transform, 100, out turret.healthSlider);
        turret.blast = manager.blast;
        turret.useBlastOnDeath = true;
        turret.gameObject.AddComponent<AudioSource>();
        turret.gameObject.AddComponent<Animator>();
        turret.gameObject.AddComponent<CapsuleCollider>();
        turret.gameObject.AddComponent<bl_MiniMapItem>();

        target = Obj("Target", one.transform, 10, 0, 10).AddComponent<EnemyDamage>();
        target.enemyHealth = 30;
        target.mainCanvas = Canvas(target.transform, 30, out target.healthSlider);
        target.blast = manager.blast;
        target.useBlastOnDeath = true;
        target.gameObject.AddComponent<bl_MiniMapItem>();

        helis[0] = Heli(one.transform, missile.gameObject, new Vector3(-40, 20, 20), new Vector3(-40, 20, 0), new Vector3(-40, 20, -20));
        for (int i = 0; i < 5; i++)
            robots[i] = EnemyRobot(one.transform, bullet.gameObject, i == 0 ? new Vector3(60, 0, 0) : new Vector3(-100, 0, 50 * i));

        // Level 2: the car alone against a helicopter whose route runs through it.
        LevelStats two = Level("Level2", 60, false);
        cars[1] = Car(two.transform);
        two.objVehicles = new[] { cars[1].transform };
        two.objectives = Objectives(two, 1);
        helis[1] = Heli(two.transform, missile.gameObject, new Vector3(0, 2, 40), new Vector3(0, 2, -60));
    }

    static T Projectile<T>(string name) where T : Component, new()
    {
        GameObject projectile = Obj(name);
        projectile.AddComponent<Rigidbody>();
        projectile.AddComponent<SphereCollider>().radius = 0.3f;
        Engine.Prefab(projectile);
        return projectile.AddComponent<T>();
    }

    static Transform Joystick(string name, bool shown)
    {
        Image joystick = Add<Image>(name);
        joystick.enabled = shown;
        Add<Image>("Knob", joystick.transform).enabled = shown;
        return joystick.transform;
    }

    static LevelStats Level(string name, float time, bool updateVehicle)
    {
        LevelStats stats = Obj(name, manager.levels.transform, active: false).AddComponent<LevelStats>();
        Obj("Truck", Obj("TruckSpot", stats.transform).transform, 0, 0, -10, false);
        stats.healthBar = true;
        stats.loadVehicle = updateVehicle;
        stats.updateVehicle = updateVehicle;
        stats.levelTime = time;
        return stats;
    }

    static Transform[] Objectives(LevelStats level, int count)
    {
        var objectives = new Transform[count];
        for (int i = 0; i < count; i++)
        {
            objectives[i] = Obj("Objective" + (i + 1), level.transform, active: false).transform;
            objectives[i].gameObject.AddComponent<bl_MiniMapItem>();
        }
        return objectives;
    }

    static GameObject Canvas(Transform enemy, float health, out Slider slider)
    {
        GameObject canvas = Obj("HealthCanvas", enemy, 0, 3, 0);
        slider = Add<Slider>("HealthSlider", canvas.transform);
        slider.value = health;
        return canvas;
    }

    static GameObject Car(Transform level)
    {
        GameObject car = Obj("Car", level, 0, 0, 0, false);
        car.tag = "Player";
        car.AddComponent<RCC_CarControllerV3>();
        car.AddComponent<VehicleSoundController>();
        car.AddComponent<AudioSource>();
        car.AddComponent<BoxCollider>().size = new Vector3(2, 2, 4);
        BoxCollider sensor = car.AddComponent<BoxCollider>();
        sensor.size = new Vector3(8, 8, 8);
        sensor.isTrigger = true;
        Obj("Lights", Obj("Body", car.transform).transform);
        return car;
    }

    static EnemyHeliShooter Heli(Transform level, GameObject rocket, Vector3 start, params Vector3[] route)
    {
        GameObject heli = Obj("Helicopter", level, start.x, start.y, start.z);
        heli.transform.rotation = Quaternion.LookRotation(route[0] - start);
        heli.AddComponent<Rigidbody>();
        heli.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
        heli.AddComponent<bl_MiniMapItem>();
        WayPoints flight = heli.AddComponent<WayPoints>();
        flight.speed = 5;
        flight.rotationSpeed = 0.2f;
        flight.wayPoints = new Transform[route.Length];
        for (int i = 0; i < route.Length; i++)
        {
            flight.wayPoints[i] = Obj("HeliPoint" + (i + 1), level, route[i].x, route[i].y, route[i].z).transform;
            flight.wayPoints[i].tag = "Waypoints";
            SphereCollider trigger = flight.wayPoints[i].gameObject.AddComponent<SphereCollider>();
            trigger.radius = 2;
            trigger.isTrigger = true;
        }
        EnemyHeliShooter shooter = heli.AddComponent<EnemyHeliShooter>();
        shooter.rocket = rocket;
        shooter.RocketReloadTime = 2;
        shooter.WeaponsPivot = new[] { Obj("WeaponPivot", Obj("Gun", heli.transform).transform, 0, 0, 1.5f) };
        shooter.maxRange = 10000;
        shooter.mainCanvas = Canvas(heli.transform, 50, out shooter.healthSlider);
        shooter.blast = manager.blast;
        shooter.useBlastOnDeath = true;
        return shooter;
    }

    static EnemyRobotShooter EnemyRobot(Transform level, GameObject bullet, Vector3 at)
    {
        GameObject enemy = Obj("EnemyRobot", level, at.x, at.y, at.z);
        enemy.AddComponent<Animator>();
        enemy.AddComponent<AudioSource>();
        enemy.AddComponent<Rigidbody>().isKinematic = true;
        SphereCollider sight = enemy.AddComponent<SphereCollider>();
        sight.radius = 20;
        sight.isTrigger = true;
        enemy.AddComponent<NavMeshAgent>().stoppingDistance = 10;
        enemy.AddComponent<bl_MiniMapItem>();
        enemy.AddComponent<EnemyRobotMover>().maxIdleAnim = 3;
        EnemyFireGroundedRobot health = enemy.AddComponent<EnemyFireGroundedRobot>();
        health.enemyHealth = 100;
        health.mainCanvas = Canvas(enemy.transform, 100, out health.healthSlider);
        health.blast = manager.blast;
        EnemyRobotShooter shooter = enemy.AddComponent<EnemyRobotShooter>();
        shooter.bulletParticle = bullet;
        shooter.bulletSpawnPoint = Obj("Muzzle", enemy.transform, 0, 1, 1.5f).transform;
        shooter.gunSound = new AudioClip { name = "robot gun" };
        shooter.bulletRate = 0.5f;
        shooter.playerTarget = robot.transform;
        shooter.spine = Obj("Spine", enemy.transform, 0, 1.5f, 0).transform;
        shooter.isWalker = at.x > 0;
        shooter.isOnGround = true;
        return shooter;
    }
}
