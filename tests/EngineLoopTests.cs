using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EngineLoopTests
{
    [Fact]
    public void BulletFliesIntoThePlayerAndLowersItsHealth()
    {
        Engine.Reset();
        var manager = new GameObject("GameManager").AddComponent<GameManager>();
        manager.enabled = false;
        manager.playerHealth = 100;
        manager.HealthSlider = new GameObject("Slider").AddComponent<UnityEngine.UI.Slider>();
        var player = new GameObject("Robot") { tag = "CharPlayer" };
        player.AddComponent<BoxCollider>();
        player.transform.position = new Vector3(0, 0, 10);
        var prefab = new GameObject("Bullet");
        prefab.AddComponent<Rigidbody>();
        prefab.AddComponent<SphereCollider>();
        prefab.AddComponent<EnemyBulletMover>().Lifetime = 5;
        Engine.Prefab(prefab);

        GameObject bullet = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
        Engine.Run(0.5f);

        Assert.Same(manager, GameManager.instance);
        Assert.Equal(90, manager.playerHealth);
        Assert.False(bullet);
    }
}
