/*
 * Runs one gameplay level from start to win or loss. Start reads the level index saved by the
 * menu, activates that level and its first objective, then activates the matching vehicle or
 * character. Objectives and their vehicles share the objCount index, which updateObjective
 * advances, switching control to the next vehicle and then to the win screen after the last one.
 * SetControllers and EnableCam pair each player type with its input panel and camera.
 * Transformation animations, health loss and the minimap target also run through this shared
 * state, and the static instance lets other scripts call in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.Vehicles.Aeroplane;
using UnityStandardAssets.Characters.ThirdPerson;
using UnityStandardAssets.Cameras;
using UnityStandardAssets.Utility;
using UnityEngine.UI;

public class GameManager : MonoBehaviour {

    /// <summary>
    /// Assigned in Awake, so other scripts can use it from their own Start onward; each Awake
    /// overwrites it.
    /// </summary>
    public static GameManager instance;

    public GameObject levels;
    /// <summary>
    /// SetControllers expects this order: 0 character, 1 car, 2 ship, 3 plane.
    /// </summary>
    public GameObject[] controllers;

    [HideInInspector]
    public Transform[] objectives;
    [HideInInspector]
    public Transform[] objVehicle;

    [HideInInspector]
    public GameObject activePlayer, activeLevel, activeObjective, rcc_cam, ship_cam, robot_cam, plane_cam;

    [HideInInspector]
    public UIManager uiMan;

    [HideInInspector]
    public LevelStats levelStats;

    [HideInInspector]
    public LevelTimer TimerScript;

    [HideInInspector]
    public GameObject dummyTruck, ThrottleInput, gtrToRobBtn, robToGTRBtn, fordToRobBtn, robToFordBtn;

    private bool once, rampDown;
    public bool carAudio;

    [HideInInspector]
    public int objCount;

    public int levelno, parkCount;

    public float TargetTime, playerHealth;

    public GameObject playerHealthSlider;

    public Text levelnoText;

    public Transform enemyWayPoints;
    public Transform[] transformations;
    public bool gameOver, gamePaused, transformedOnce;


    [HideInInspector]
    public GameObject blast;
    [HideInInspector]
    public bl_MiniMap miniMap;

    [HideInInspector]
    public Slider HealthSlider;

    [HideInInspector]
    public Transform robotJoystick, planeJoystick;

    public int levelForGA;

    void Awake()
    {
        instance = this;
    }


    // Use this for initialization
    void Start () {
        TimerScript = GetComponent<LevelTimer>();
        uiMan = GetComponent<UIManager>();
        ActivateLevel();
        ActivatePlayer();
    }

    void ActivateLevel()
    {
        // The menu stores the pressed button number minus one, so button 5 gives 4, child 4 of
        // levels, and the label "Level 5".
        levelno = PlayerPrefs.GetInt("OpenSelectedLevel");
        activeLevel = levels.transform.GetChild(levelno).gameObject;
        activeLevel.SetActive(true);
        levelStats = activeLevel.GetComponent<LevelStats>();
        objectives = levelStats.objectives;

        /// Life!
        if (levelStats.healthBar)
        {
            playerHealthSlider.SetActive(true);
        }

        levelnoText.text = "Level " + (levelno + 1).ToString();
        // objCount is 0 here, so this shows the first objective.
        activeObjective = objectives[objCount].gameObject;
        activeObjective.SetActive(true);
        carAudio = false;

        // The story only appears before the first level; every later level shows instructions
        // instead.
        if(levelno == 0)
        {
            uiMan.ShowStory();
        } else
        {
            uiMan.showInstructions();
        }
        
        TargetTime = levelStats.levelTime;
        uiMan.StopOtherVehiclesSounds();

        // One-based level number for the analytics event, matching the on-screen label.
        levelForGA = instance.levelno + 1;
        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, "Level " + levelForGA + " Started");
       
    }

    void ActivatePlayer()
    {
        objVehicle = levelStats.objVehicles;
        activePlayer = objVehicle[objCount].gameObject;
        activePlayer.SetActive(true);

        // The first grandchild of the level is shown only when the level's loadVehicle flag asks
        // for it.
        dummyTruck = activeLevel.transform.GetChild(0).GetChild(0).gameObject;
        if(levelStats.loadVehicle)
           dummyTruck.SetActive(true);

        
        // Keeps the minimap centred on whatever activePlayer now holds.
        ChangeMapTarget();
    }



    /// <summary>
    /// Shows only the camera for the given player type and hides the other three. It waits for the
    /// delay first, so even a zero delay applies after the caller's own steps. Any other string
    /// leaves every camera as it was.
    /// </summary>
    IEnumerator EnableCam(string target, float delay)
    {
        yield return new WaitForSeconds(delay);

        if (target == "car")
        {
            rcc_cam.SetActive(true);
            ship_cam.SetActive(false);
            robot_cam.SetActive(false);
            plane_cam.SetActive(false);
            rcc_cam.GetComponent<RCC_Camera>().enabled = true;
        }
        else if (target == "character")
        {
            robot_cam.SetActive(true);
            rcc_cam.SetActive(false);
            ship_cam.SetActive(false);
            plane_cam.SetActive(false);
        }
        else if (target == "ship")
        {
            ship_cam.SetActive(true);
            rcc_cam.SetActive(false);
            robot_cam.SetActive(false);
            plane_cam.SetActive(false);
        }
        else if (target == "plane")
        {
            // The plane camera follows the plane's first child, and the controller gets the
            // plane's Rigidbody before that camera appears.
            activePlayer.GetComponent<AeroplaneController>().m_Rigidbody = activePlayer.GetComponent<Rigidbody>();
            plane_cam.GetComponent<AutoCam>().m_Target = activePlayer.transform.GetChild(0);
            plane_cam.SetActive(true);
            rcc_cam.SetActive(false);
            ship_cam.SetActive(false);
            robot_cam.SetActive(false);
        }
    }



    /// <summary>
    /// Advances to the next objective, at most once per updateOnce arming. After the increment,
    /// objCount - 1 is the objective just finished. Example with three objectives: finishing index
    /// 1 makes objCount 2, shows objective 2 and, if the level swaps vehicles, moves control to
    /// vehicle 2. Finishing index 2 makes objCount 3, equal to the length, so controls are removed
    /// and the win screen is started.
    /// </summary>
    public void updateObjective()
    {
        // Callers set updateOnce to true right before calling, and the flag is cleared at once, so
        // repeated triggers during the same step do nothing.
        if (updateOnce)
        {
            objCount++;
            updateOnce = false;

            if (levelStats.updateVehicle)
            {
                DisablePlayerControls();
            }

            // Not every objective carries a minimap item, so the hide is skipped when it has none.
            if (objectives[objCount - 1].GetComponent<bl_MiniMapItem>() != null)
            {
                objectives[objCount - 1].GetComponent<bl_MiniMapItem>().HideItem();
            }

            objectives[objCount - 1].gameObject.SetActive(false);

            if (objCount < objectives.Length)
            {
                objectives[objCount].gameObject.SetActive(true);
                activeObjective = objectives[objCount].gameObject;

                if (levelStats.updateVehicle)
                {
                    updateVehicle();
                    SetControllers();
                }

            }
            else
            {
                deActiveControllers();
                GameWinDelay();
            }

        }
    }

    /// <summary>
    /// Sub-objective progress is checked three seconds later through UpdateSubObjective.
    /// </summary>
    public void CheckDelayUpdate()
    {
        Invoke("UpdateSubObjective", 3f);
    }

    void UpdateSubObjective()
    {
        // An objective with no children counts as done and advances. Otherwise its first child is
        // revealed as the next step.
        if (activeObjective.transform.childCount < 1)
        {
            updateOnce = true;
            deActiveControllers();
            updateObjective();
        }
        else
        {
            activeObjective.transform.GetChild(0).gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Hands control from the previous vehicle (objCount - 1) to the current one, silencing the old
    /// one first. Only called from updateObjective when the level swaps vehicles, after objCount
    /// has moved forward.
    /// </summary>
    void updateVehicle()
    {
        if (objVehicle[objCount - 1].GetComponent<VehicleSoundController>() != null)
        {
            objVehicle[objCount - 1].GetComponent<VehicleSoundController>().enabled = false;
            objVehicle[objCount - 1].GetComponent<AudioSource>().enabled = false;
        }
        else if (objVehicle[objCount - 1].GetComponent<AeroplaneAudio>() != null)
        {
            objVehicle[objCount - 1].GetComponent<AeroplaneAudio>().m_WindSoundSource.mute = true;
            objVehicle[objCount - 1].GetComponent<AeroplaneAudio>().m_EngineSoundSource.mute = true;
            // Only an outgoing plane is also hidden; a car keeps its object active with only its
            // sound off.
            objVehicle[objCount - 1].gameObject.SetActive(false);

        }

        activePlayer = objVehicle[objCount].gameObject;
        activePlayer.SetActive(true);

        // When leaving a plane, the new player is hidden again here; the SetControllers call
        // further down makes it active once more.
        if(objVehicle[objCount - 1].GetComponent<AeroplaneController>() != null)
        {
            activePlayer.SetActive(false);
        }

        // After a transformation animation, the new form takes the old vehicle's position and
        // rotation, and the old one is hidden. This way the player continues from where the
        // transformation started.
        if (transformedOnce)
        {
            transformedOnce = false;
			print("transformedOnce");
			print(objVehicle[objCount - 1]);

			objVehicle[objCount - 1].gameObject.SetActive(false);
            activePlayer.transform.position = objVehicle[objCount - 1].position;
            activePlayer.transform.rotation = objVehicle[objCount - 1].rotation;
        }

        if (activePlayer.GetComponent<ThirdPersonUserControl>() != null)
        {
            
            StartCoroutine(EnableCam("character", 0f));
            robot_cam.GetComponent<SmoothFollow>().target = activePlayer.GetComponent<PlayerController>().dummyUperRotation.GetChild(0);
            activePlayer.GetComponent<ThirdPersonUserControl>().enabled = true;
        }
        else if (activePlayer.GetComponent<RCC_CarControllerV3>() != null)
        {
                       
            activePlayer.GetComponent<RCC_CarControllerV3>().canControl = true;
            StartCoroutine(EnableCam("car", 0f));
            updateRccCam();
        }

        SetControllers();

        ChangeMapTarget();

        // Sound is turned back on only for vehicles that carry a VehicleSoundController.
        if (objVehicle[objCount].GetComponent<VehicleSoundController>() != null)
        {
            objVehicle[objCount].GetComponent<VehicleSoundController>().enabled = true;
            objVehicle[objCount].GetComponent<AudioSource>().enabled = true;
        }
    }

    void updateRccCam()
    {
        rcc_cam.GetComponent<RCC_Camera>().SetCar();
        rcc_cam.GetComponent<RCC_Camera>().enabled = true;
    }

    /// <summary>
    /// Clears every input panel, then enables the one matching the type of activePlayer, activates
    /// the player and switches to its camera. The component checks run in order, so a player with
    /// several controller components gets the first match only.
    /// </summary>
    public void SetControllers()
    {
        deActiveControllers();


        if (activePlayer.GetComponent<ThirdPersonUserControl>() != null)
        {
            controllers[0].SetActive(true);
            activePlayer.SetActive(true);
            // Half a second later the character is fetched again from objVehicle[objCount] and
            // activated.
            Invoke("DelayCharacterAppear", 0.5f);
            StartCoroutine(EnableCam("character", 0f));

            robotJoystick.GetComponent<Image>().enabled = true;
            robotJoystick.GetChild(0).GetComponent<Image>().enabled = true;

        }
        else if (activePlayer.GetComponent<RCC_CarControllerV3>() != null)
        {
            controllers[1].SetActive(true);
            activePlayer.SetActive(true);
            StartCoroutine(EnableCam("car", 0f));

            activePlayer.GetComponent<RCC_CarControllerV3>().canControl = true;
        }
        else if (activePlayer.GetComponent<ShipMovement>() != null)
        {
            controllers[2].SetActive(true);
            activePlayer.SetActive(true);
            StartCoroutine(EnableCam("ship", 0f));
        }
        else if (activePlayer.GetComponent<AeroplaneController>() != null)
        {
            controllers[3].SetActive(true);
            activePlayer.SetActive(true);
            planeJoystick.GetComponent<Image>().enabled = true;
            planeJoystick.GetChild(0).GetComponent<Image>().enabled = true;
            
                
            // Physics and the four-axis input are turned back on, along with the plane's second
            // child.
            activePlayer.GetComponent<Rigidbody>().isKinematic = false;
            activePlayer.GetComponent<AeroplaneUserControl4Axis>().enabled = true;
            StartCoroutine(EnableCam("plane", 0f));
            activePlayer.transform.GetChild(1).gameObject.SetActive(true);
            

        }
    }

    /// <summary>
    /// Takes input away from the current player before an objective swap. Only the character is
    /// hidden; the car loses control and the first grandchild of its object; the plane loses its
    /// input and joystick.
    /// </summary>
    void DisablePlayerControls()
    {
        if (activePlayer.GetComponent<ThirdPersonUserControl>() != null)
        {
            activePlayer.SetActive(false);
            robotJoystick.GetComponent<Image>().enabled = false;
            robotJoystick.GetChild(0).GetComponent<Image>().enabled = false;
        }
        else if (activePlayer.GetComponent<RCC_CarControllerV3>() != null)
        {
            activePlayer.GetComponent<RCC_CarControllerV3>().canControl = false;
            activePlayer.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
        }
        else if (activePlayer.GetComponent<AeroplaneController>() != null)
        {
            activePlayer.GetComponent<AeroplaneUserControl4Axis>().enabled = false;
            planeJoystick.GetComponent<Image>().enabled = false;
            planeJoystick.GetChild(0).GetComponent<Image>().enabled = false;

        }
    }


    void DelayCharacterAppear()
    {
        activePlayer = objVehicle[objCount].gameObject;
        activePlayer.SetActive(true);
    }
    /// <summary>
    /// Hides every vehicle of the level and turns off this object's own AudioSource.
    /// </summary>
    public void DisAbleAllPlayers()
    {
        for (int i = 0; i < objVehicle.Length; i++)
        {
            objVehicle[i].gameObject.SetActive(false);
        }

        GetComponent<AudioSource>().enabled = false;
    }



    void DisableAllCamera()
    {
        rcc_cam.SetActive(false);
        robot_cam.SetActive(false);
        ship_cam.SetActive(false);
        plane_cam.SetActive(false);
    }

    /// <summary>
    /// Hides all four input panels and both joystick images; SetControllers relies on this to start
    /// from nothing.
    /// </summary>
    void deActiveControllers()
    {
        for (int i = 0; i < controllers.Length; i++)
        {
            controllers[i].SetActive(false);
        }

        robotJoystick.GetComponent<Image>().enabled = false;
        robotJoystick.GetChild(0).GetComponent<Image>().enabled = false;
        planeJoystick.GetComponent<Image>().enabled = false;
        planeJoystick.GetChild(0).GetComponent<Image>().enabled = false;
    }


    /// <summary>
    /// The countdown length comes from the level's levelTime, read in ActivateLevel.
    /// </summary>
    public void StartTimerNow()
    {
        TimerScript.StartTimer(TargetTime);
        uiMan.ResumeAllAudios();
        carAudio = true;
    }

    //Game Over Delay 
    public void GameWinDelay()
    {
        // The UI's GameOver coroutine receives true for a win and a 0.2 second delay;
        // GameLoseDelay passes false.
        StartCoroutine(uiMan.GameOver(true, 0.2f));
    }
    public void GameLoseDelay()
    {
        StartCoroutine(uiMan.GameOver(false, 0.2f));
    }


    /// <summary>
    /// Shows the transformation model at the player's current pose, fires its animation trigger and
    /// hides the player. Index meaning: 0 robot to Ford, 1 Ford to robot, 2 robot to GTR, 3 GTR to
    /// robot. Robot-start cases turn off PlayerController; car-start cases take away car control.
    /// </summary>
    public void ReverseTransform(int transNum)
    {
        DisableAllCamera();
        transformations[transNum].gameObject.SetActive(true);
        Animator anim = transformations[transNum].GetComponent<Animator>();
        transformations[transNum].position = activePlayer.transform.position;
        transformations[transNum].rotation = activePlayer.transform.rotation;
        
        switch(transNum)
        {
            case 0:
                anim.SetTrigger("RobToFord");
                activePlayer.GetComponent<PlayerController>().enabled = false;
                break;

            case 1:
                anim.SetTrigger("FordToRob");
                activePlayer.GetComponent<RCC_CarControllerV3>().canControl = false;
                break;

            case 2:
                anim.SetTrigger("RobToGTR");
                activePlayer.GetComponent<PlayerController>().enabled = false;
                break;

            case 3:
                anim.SetTrigger("GTRToRob");
                activePlayer.GetComponent<RCC_CarControllerV3>().canControl = false;
                break;
        }

        activePlayer.SetActive(false);
    }

    /// <summary>
    /// Ends a transformation by hiding all four models and forcing the objective to advance.
    /// transformedOnce is set first so that updateVehicle places the new form at the old one's
    /// pose.
    /// </summary>
    public void StopTransformation()
    {
        for (int i = 0; i < 4; i++)
        {
            transformations[i].gameObject.SetActive(false);
        }

        transformedOnce = true;
        updateOnce = true;
        updateObjective();
        // objCount has already moved on, so this hides the pre-transformation form.
        objVehicle[objCount - 1].gameObject.SetActive(false);

        fordToRobBtn.SetActive(false);
        robToFordBtn.SetActive(false);
        robToGTRBtn.SetActive(false);
        gtrToRobBtn.SetActive(false);
    }

    public void GroundShootingMode()
    {
        activePlayer.GetComponent<PlayerController>().ActivateShootingMode();
    }


    //Player health reduce
    public void ReducePlayerHealth(float damage)
    {
        playerHealth -= damage;
        HealthSlider.value = playerHealth;

        // deadOnce makes the death sequence run once, even if more damage arrives at or below
        // zero.
        if(playerHealth <= 0 && deadOnce)
        {
            deadOnce = false;
            gameOver = true;

            // A player with PlayerController plays its death animation; any other player is
            // replaced visually by an explosion removed after two seconds.
            if (activePlayer.GetComponent<PlayerController>() != null)
            {
                activePlayer.GetComponent<Animator>().SetTrigger("Dead");
            } else
            {
                GameObject boom = Instantiate(blast, activePlayer.transform.position, activePlayer.transform.rotation);
                Destroy(boom, 2f);
            }

            // The lose screen follows three seconds later, plus the 0.2 second delay in
            // GameLoseDelay.
            Invoke("GameLoseDelay",3f);
        }
    }


    public void ChangeMapTarget()
    {
        miniMap.m_Target = activePlayer;
    }

    private bool deadOnce = true;

    private bool planeOnce = true;

    /// <summary>
    /// Armed by default so the first objective completion goes through; cleared again by each
    /// updateObjective.
    /// </summary>
    public bool updateOnce = true;
}
