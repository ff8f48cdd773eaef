using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: does Unity's part on an Android phone. It loads the menu, presses the buttons that the
/// scenes' UI calls and lets game time run as a player would, printing after each step what changed.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Engine.Reset();
        Engine.output = null;
        Application.platform = RuntimePlatform.Android;
        Scenes.Register();

        Step("Menu opens", () => Engine.LoadScene("MainMenu"));
        Step("Level selection", () => Scenes.menu.EnableLevelSelectionScreen());
        for (int i = 0; i < 3; i++)
            Step("Next page", () => Scenes.menu.NextPage());
        Step("Previous page", () => Scenes.menu.PrevPage());
        Step("Back to the main menu", () => Scenes.menu.GoBackToMainMenu());
        Step("Level selection", () => Scenes.menu.EnableLevelSelectionScreen());
        Step("Open level 1: loading", () => Scenes.menu.OpenSelectedLevel(1), 0);
        Step("Level 1 loaded: the story", () => { });
        Step("Story closed: play starts, the enemies fire", StartPlay, 8);
        Step("The player's hits on the turret, the helicopter and the target", () =>
        {
            Scenes.turret.ReduceEnemyHealth(100);
            Scenes.helis[0].ReduceEnemyHeliHealth(50);
            Scenes.target.ReduceEnemyHealth(30);
        }, 3.5f);
        Step("The robot walks up to the patrolling enemy robot", () =>
            Scenes.robot.transform.position = Scenes.robots[0].transform.position - new Vector3(18, 0, 0), 8);
        Step("Enemy robot destroyed: the objective's next step shows", () => Scenes.robots[0].eFG.ReduceEnemyHealth(100), 3.5f);
        Step("Transformation robot to car", () => Scenes.manager.ReverseTransform(0), 1);
        Step("Transformation ends", () => Scenes.manager.StopTransformation());
        Step("Enemy robot knocked back and destroyed: on to the ship", () => Scenes.robots[1].DisableThings(), 3.5f);
        Step("Enemy robot destroyed: on to the plane", () => Scenes.robots[2].eFG.ReduceEnemyHealth(100), 3.5f);
        Step("Enemy robot destroyed: back to the robot", () => Scenes.robots[3].eFG.ReduceEnemyHealth(100), 3.5f);
        Step("Ground shooting mode", () => Scenes.manager.GroundShootingMode());
        Step("Last enemy robot destroyed: level won", () => Scenes.robots[4].eFG.ReduceEnemyHealth(100), 3.5f);
        Step("Back to the menu", () => SceneManager.LoadSceneAsync("MainMenu"));
        Step("Level selection: level 2 open", () => Scenes.menu.EnableLevelSelectionScreen());
        Step("Open level 2", () => Scenes.menu.OpenSelectedLevel(2));
        Step("Instructions closed: play starts, the helicopter flies into the car", StartPlay, 10);
        Step("The car is shot down: level lost", () => { }, 16);
        Step("Back to the menu, level 2 again", () => SceneManager.LoadSceneAsync("MainMenu"));
        Step("Open level 2", () => { Scenes.menu.EnableLevelSelectionScreen(); Scenes.menu.OpenSelectedLevel(2); });
        Step("Play starts, the helicopter shot down", () => { StartPlay(); Scenes.helis[1].ReduceEnemyHeliHealth(50); }, 1);
        Step("Time runs out: level lost", () => { }, 60);
        Step("Back to the menu", () => SceneManager.LoadSceneAsync("MainMenu"));
        Step("More games", () => Scenes.menu.MoreGames());
        Step("Rate us", () => Scenes.menu.RateUs());
        Step("Remove ads", () => Scenes.menu.RemoveAds());
        Step("Restore purchase", () => Scenes.menu.RestorePurchase());
        Step("Level selection: ads stay on", () => Scenes.menu.EnableLevelSelectionScreen());
    }

    /// <summary>The story or instructions panel's button: it closes the panel and starts the timer.</summary>
    public static void StartPlay()
    {
        Scenes.ui.storyPanel.SetActive(false);
        Scenes.ui.instructionsPanel.SetActive(false);
        Scenes.manager.StartTimerNow();
    }

    static void Step(string title, Action press, float seconds = 0.1f)
    {
        int from = Engine.log.Count;
        Console.WriteLine("== " + title);
        press();
        Engine.Run(seconds);
        foreach (var line in Engine.log.Skip(from).GroupBy(l => l))
            Console.WriteLine("   " + line.Key + (line.Count() > 1 ? " (x" + line.Count() + ")" : ""));
        Console.WriteLine("   " + (Engine.activeScene == "MainMenu" ? MenuState() : GameState()));
    }

    static string Shown(params GameObject[] objects) =>
        string.Join(",", objects.Where(o => o && o.activeInHierarchy).Select(o => o.name));

    static string MenuState()
    {
        MainMenu m = Scenes.menu;
        var open = m.levelBtns.Where(b => b.GetComponent<Button>().interactable)
            .Select(b => b.name + new string('*', b.transform.Cast<Transform>().Count(s => s.gameObject.activeSelf)));
        return $"screen {Shown(m.mainMenuScreens)} | page {m.pageNum + 1}, arrows {m.prevPageBtn.interactable}/{m.nextPageBtn.interactable}"
            + $" | open {string.Join(" ", open)} | {m.rewardTxt.text} | menu robot {Shown(m.roboTransformations)}";
    }

    static string GameState()
    {
        GameManager g = Scenes.manager;
        Transform objective = g.activeObjective.transform;
        bool step = objective.childCount > 0 && objective.GetChild(0).gameObject.activeSelf;
        var enemies = new Component[] { Scenes.turret, Scenes.target, Scenes.helis[0], Scenes.helis[1] }.Concat(Scenes.robots);
        return $"{g.levelnoText.text} | panels {Shown(Scenes.ui.storyPanel, Scenes.ui.instructionsPanel, Scenes.ui.winPanel, Scenes.ui.losePanel)}"
            + $" | time {g.TimerScript.timerText.text} | health {g.HealthSlider.value} | {objective.name}{(step ? " with its step" : "")}"
            + $" | player {Shown(g.activePlayer)} | transforming {Shown(g.transformations.Select(t => t.gameObject).ToArray())}"
            + $" | camera {Shown(g.rcc_cam, g.robot_cam, g.ship_cam, g.plane_cam)} | controls {Shown(g.controllers)}"
            + $" | enemies {Shown(enemies.Where(e => e).Select(e => e.gameObject).ToArray())}";
    }
}
