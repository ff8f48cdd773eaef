/*
 * Checks the GameManager's level flow: level start, the countdown, objectives advanced by enemy
 * robot deaths, switching of vehicle, camera and controls, transformation, player damage and the
 * progress saved to PlayerPrefs. Shown and Cameras turn active flags into bool arrays in a fixed
 * order, so a whole switch is asserted in one comparison. KillRobot waits past the delayed
 * objective check that follows a robot's death.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Cameras;
using UnityStandardAssets.Utility;
using UnityStandardAssets.Vehicles.Aeroplane;
using Xunit;

public class GameplayTests : SceneTest
{
    static GameManager G => Scenes.manager;

    static bool[] Shown(params GameObject[] objects) => objects.Select(o => o.activeSelf).ToArray();

    /// <summary>
    /// The array order is car, robot, ship, plane camera, and every expected array below follows
    /// it.
    /// </summary>
    static bool[] Cameras() => Shown(G.rcc_cam, G.robot_cam, G.ship_cam, G.plane_cam);

    /// <summary>An enemy robot's death, and the objective check three seconds later.</summary>
    static void KillRobot(int index)
    {
        Scenes.robots[index].eFG.ReduceEnemyHealth(100);
        // 3.1 s rather than 3: the objective update lands between 2.9 s and 3.1 s after the death.
        Engine.Run(3.1f);
    }

    [Fact]
    public void LevelStartActivatesTheChosenLevelWithItsFirstObjectiveAndVehicle()
    {
        Level(1);
        Assert.True(G.activeLevel.activeSelf && G.objectives[0].gameObject.activeSelf && Scenes.robot.activeSelf);
        Assert.Same(Scenes.robot, G.activePlayer);
        Assert.True(G.playerHealthSlider.activeSelf && G.dummyTruck.activeSelf && Scenes.ui.storyPanel.activeSelf);
        Assert.Equal("Level 1", G.levelnoText.text);
        // The first car stays muted while the robot is the active player.
        Assert.True(Scenes.cars[0].GetComponent<AudioSource>().mute);
        Assert.Same(Scenes.robot, G.miniMap.m_Target);
        Assert.True(Logged("analytics: Start Level 1 Started"));
        Level(2);
        Assert.True(Scenes.ui.instructionsPanel.activeSelf);
        Assert.False(Scenes.ui.storyPanel.activeSelf || G.dummyTruck.activeSelf);
    }

    [Fact]
    public void PlayStartsTheTimerFromTheLevelTimeAndAtZeroTheLevelIsLost()
    {
        Level(2);
        // Silences the helicopter so that player death cannot end the level before the timer does.
        Scenes.helis[1].ReduceEnemyHeliHealth(50);
        Engine.Run(1);
        // Before StartPlay the timer text is still null, so the countdown has not begun.
        Assert.Null(G.TimerScript.timerText.text);
        Program.StartPlay();
        Assert.False(Scenes.cars[1].GetComponent<AudioSource>().mute);
        Engine.Run(1.5f);
        // Sixty seconds minus 1.5 would leave 58.5, which shows as "58". The lose panel must stay
        // off at 59.5 s of play and appear by 60.5 s.
        Assert.Equal("58", G.TimerScript.timerText.text);
        Engine.Run(58);
        Assert.False(Scenes.ui.losePanel.activeSelf);
        Engine.Run(1);
        Assert.True(Scenes.ui.losePanel.activeSelf && G.gameOver);
    }

    [Fact]
    public void EnemyRobotDeathsWalkTheObjectivesToTheWinAndStoreTheProgress()
    {
        Level(1);
        Calm();
        Program.StartPlay();
        Scenes.robots[0].eFG.ReduceEnemyHealth(100);
        Engine.Run(2.9f);
        Assert.False(G.objectives[0].GetChild(0).gameObject.activeSelf);
        Engine.Run(0.2f);
        Assert.True(G.objectives[0].GetChild(0).gameObject.activeSelf);
        Assert.Equal(0, G.objCount);
        // StopTransformation completes one objective (0 to 1). Each further kill then adds one,
        // reaching 5 before the win panel.
        G.StopTransformation();
        for (int i = 1; i < 5; i++)
        {
            KillRobot(i);
            Assert.Equal(i + 1, G.objCount);
        }
        Engine.Run(0.2f);
        Assert.True(Scenes.ui.winPanel.activeSelf);
        Assert.DoesNotContain(true, Shown(G.controllers));
        float left = G.TimerScript.timeLeft;
        Assert.Equal(1, PlayerPrefs.GetInt("UnlockedLevels"));
        // The star share is 1 - timeLeft / 300; 240 s left, for example, stores 0.2. The reward
        // stores the whole seconds left.
        Assert.Equal(1 - left / 300, PlayerPrefs.GetFloat("LevelStarReward0"), 4);
        Assert.Equal((int)left, PlayerPrefs.GetInt("Reward"));
    }

    [Fact]
    public void AFinishCountsOnce()
    {
        Level(1);
        G.StopTransformation();
        // Calling updateObjective after the finish must not count it a second time.
        G.updateObjective();
        Assert.Equal(1, G.objCount);
    }

    [Fact]
    public void UnlockedLevelsIsNeverLoweredNorPassesTheLastLevel()
    {
        Level(2);
        // Winning level 2 leaves UnlockedLevels at 1, and a stored 5 must not be lowered to it.
        G.CheckDelayUpdate();
        Engine.Run(3.3f);
        Assert.True(Scenes.ui.winPanel.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("UnlockedLevels"));
        PlayerPrefs.SetInt("UnlockedLevels", 5);
        Level(2);
        G.CheckDelayUpdate();
        Engine.Run(3.3f);
        Assert.Equal(5, PlayerPrefs.GetInt("UnlockedLevels"));
    }

    [Fact]
    public void NewObjectivesSwitchVehicleCameraAndControlsThroughEveryKind()
    {
        Level(1);
        Calm();
        // Starting in the car, the three kills move the player to the ship, then the plane, then
        // back to the robot. Each step checks controls, camera target and sounds.
        G.ReverseTransform(0);
        G.StopTransformation();
        KillRobot(1);
        GameObject car = Scenes.cars[0];
        Assert.False(car.GetComponent<VehicleSoundController>().enabled || car.GetComponent<AudioSource>().enabled);
        Assert.False(car.GetComponent<RCC_CarControllerV3>().canControl || car.transform.GetChild(0).GetChild(0).gameObject.activeSelf);
        Assert.True(Scenes.ship.activeSelf);
        Assert.Equal(new[] { false, false, true, false }, Shown(G.controllers));
        Assert.Equal(new[] { false, false, true, false }, Cameras());
        Assert.Same(Scenes.ship, G.miniMap.m_Target);
        KillRobot(2);
        Transform plane = Scenes.plane.transform;
        Assert.Equal(new[] { false, false, false, true }, Cameras());
        Assert.Same(plane.GetChild(0), G.plane_cam.GetComponent<AutoCam>().m_Target);
        Assert.Same(plane.GetComponent<Rigidbody>(), plane.GetComponent<AeroplaneController>().m_Rigidbody);
        Assert.False(plane.GetComponent<Rigidbody>().isKinematic);
        Assert.True(plane.GetComponent<AeroplaneUserControl4Axis>().enabled && plane.GetChild(1).gameObject.activeSelf);
        Assert.True(G.controllers[3].activeSelf && G.planeJoystick.GetComponent<Image>().enabled);
        KillRobot(3);
        Assert.False(Scenes.plane.activeSelf);
        Assert.True(plane.GetComponent<AeroplaneAudio>().m_EngineSoundSource.mute && plane.GetComponent<AeroplaneAudio>().m_WindSoundSource.mute);
        Assert.True(Scenes.robot.activeSelf && G.controllers[0].activeSelf && G.robotJoystick.GetComponent<Image>().enabled);
        Assert.Equal(new[] { false, true, false, false }, Cameras());
        Assert.Same(Scenes.robot.GetComponent<PlayerController>().dummyUperRotation.GetChild(0), G.robot_cam.GetComponent<SmoothFollow>().target);
    }

    [Fact]
    public void AfterAPlaneTheNextPlayerIsShownAgainByItsControls()
    {
        Level(1);
        Calm();
        // Replaces the third objective vehicle with a copy of the plane at the origin. After the
        // plane stage, the scene's plane and its controls must still be shown.
        G.objVehicle[2] = Object.Instantiate(Scenes.plane, Vector3.zero, Quaternion.identity).transform;
        G.StopTransformation();
        KillRobot(1);
        KillRobot(2);
        Assert.True(G.controllers[3].activeSelf && Scenes.plane.activeSelf);
    }

    [Fact]
    public void TransformationPlaysAtThePlayersPoseAndTheCarTakesItOver()
    {
        Level(1);
        Transform robot = Scenes.robot.transform, car = Scenes.cars[0].transform, model = G.transformations[0];
        robot.position = new Vector3(5, 0, 5);
        robot.eulerAngles = new Vector3(0, 90, 0);
        // The transformation model takes the robot's position while the robot, its controller and
        // every camera are off.
        G.ReverseTransform(0);
        Assert.True(model.gameObject.activeSelf && model.GetComponent<Animator>().GetBool("RobToFord"));
        Assert.Equal(robot.position, model.position);
        Assert.False(Scenes.robot.activeSelf || robot.GetComponent<PlayerController>().enabled);
        Assert.DoesNotContain(true, Cameras());
        Engine.Run(1);
        G.StopTransformation();
        Engine.Run(0.1f);
        Assert.False(model.gameObject.activeSelf || Scenes.robot.activeSelf);
        Assert.Equal(1, G.objCount);
        Assert.True(car.gameObject.activeSelf);
        // The car takes over the robot's position and its 90° yaw, and the car camera follows it.
        Assert.Equal(robot.position, car.position);
        Assert.Equal(90, car.eulerAngles.y, 3);
        Assert.DoesNotContain(true, Shown(G.robToFordBtn, G.fordToRobBtn, G.robToGTRBtn, G.gtrToRobBtn));
        Assert.Same(car.GetComponent<RCC_CarControllerV3>(), G.rcc_cam.GetComponent<RCC_Camera>().playerCar);
        Assert.Equal(new[] { true, false, false, false }, Cameras());
    }

    [Fact]
    public void GroundShootingModePutsTheRobotIntoShooting()
    {
        Level(1);
        G.GroundShootingMode();
        Assert.True(Scenes.robot.GetComponent<Animator>().GetBool("Shoot"));
    }

    [Fact]
    public void PlayerDamageLowersHealthAndTheRobotsDeathLosesTheLevel()
    {
        Level(1);
        // 30 damage leaves 70 on both the field and the slider. The next 70 reach 0, which ends
        // the game. The lose panel appears between 3.1 s and 3.3 s later.
        G.ReducePlayerHealth(30);
        Assert.Equal(70, G.playerHealth);
        Assert.Equal(70, G.HealthSlider.value);
        G.ReducePlayerHealth(70);
        Assert.True(G.gameOver && Scenes.robot.GetComponent<Animator>().GetBool("Dead"));
        Engine.Run(3.1f);
        Assert.False(Scenes.ui.losePanel.activeSelf);
        Engine.Run(0.2f);
        Assert.True(Scenes.ui.losePanel.activeSelf);
    }

    [Fact]
    public void AVehicleDiesInABlastAndDeathIsHandledOnce()
    {
        Level(2);
        // In level 2 the player is the second car. Two lethal hits must give one blast at the car,
        // cleared within 2 s.
        G.ReducePlayerHealth(100);
        G.ReducePlayerHealth(10);
        Engine.Step();
        Assert.Equal(Scenes.cars[1].transform.position, Assert.Single(Clones("Blast")).position);
        Engine.Run(2);
        Assert.Empty(Clones("Blast"));
    }
}
