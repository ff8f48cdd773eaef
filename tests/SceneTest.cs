using System;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Loads the example's scenes on a fresh engine, with PlayerPrefs empty, as the program does.
/// </summary>
public abstract class SceneTest
{
    protected SceneTest()
    {
        Engine.Reset();
        Engine.output = null;
        PurchaseController.Instance.paidForTest = false;
        Scenes.Register();
    }

    protected static void Menu(RuntimePlatform platform = RuntimePlatform.LinuxPlayer)
    {
        Application.platform = platform;
        Engine.LoadScene("MainMenu");
        Engine.Run(0.1f);
    }

    protected static void Level(int number)
    {
        Menu();
        Scenes.menu.OpenSelectedLevel(number);
        Engine.Run(0.1f);
    }

    /// <summary>The player's hits on level 1's turret and helicopter, so that they stop firing.</summary>
    protected static void Calm()
    {
        Scenes.turret.ReduceEnemyHealth(100);
        Scenes.helis[0].ReduceEnemyHeliHealth(50);
    }

    protected static bool Logged(string line) => Engine.log.Contains(line);

    protected static Transform[] Clones(string name) =>
        UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == name + "(Clone)").ToArray();

    /// <summary>Steps until the condition holds, at most the given game time; returns the time taken.</summary>
    protected static float RunUntil(Func<bool> condition, float seconds)
    {
        float start = Time.time;
        while (!condition() && Time.time - start < seconds)
            Engine.Step();
        return Time.time - start;
    }
}
