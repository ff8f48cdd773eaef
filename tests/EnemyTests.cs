/*
 * Exercises the enemies of the GamePlay scene: the turret, the helicopters and their rockets,
 * bullets, the damageable target and the patrolling robots. Each fact loads a level through the
 * base helpers, advances the simulated engine in game time, and asserts on player health, animator
 * flags, spawned "(Clone)" objects and engine log lines. The static accessors read the player
 * robot's transform, the manager's player health and the number of rockets in flight.
 * DiesIntoABlast gathers the death checks that the turret, the target and the helicopter share.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests : SceneTest
{
    static Transform Player => Scenes.robot.transform;

    static float Health => Scenes.manager.playerHealth;

    /// <summary>
    /// Counts live EnemyMissileMover components, so zero means every launched rocket has already
    /// been removed from the scene.
    /// </summary>
    static int Missiles() => Object.FindObjectsOfType<EnemyMissileMover>().Length;

    /// <summary>Health canvas and mini-map marker off, one blast, and the enemy removed after the given time.</summary>
    static void DiesIntoABlast(MonoBehaviour enemy, GameObject canvas, float removedAfter)
    {
        // The OR inside Assert.False fails if either the health canvas or the minimap marker is
        // still shown.
        Assert.False(canvas.activeSelf || enemy.GetComponent<bl_MiniMapItem>().markerShown);
        Assert.Single(Clones("Blast"));
        // The removal time is bracketed from both sides. With removedAfter = 3, the enemy must
        // still exist at 2.9 s and be destroyed by 3.1 s, which Unity's bool conversion reports as
        // false.
        Engine.Run(removedAfter - 0.1f);
        Assert.True(enemy);
        Engine.Run(0.2f);
        Assert.False(enemy);
    }

    [Fact]
    public void TurretAimsAndFiresAtThePlayerInRangeAndDies()
    {
        Level(1);
        EnemyFireGrounded turret = Scenes.turret;
        Animator anim = turret.GetComponent<Animator>();
        Engine.Run(1.1f);
        // After 1.1 s the turret must have turned to a yaw of 180°, checked to one decimal place.
        Assert.Equal(180, turret.transform.eulerAngles.y, 1);
        Assert.True(anim.GetBool("EnemyShoot") && Logged("sound: turret gun from Turret"));
        Assert.True(Health < 100);
        // Moving the player to z = -30 takes it out of range, and one step must be enough to clear
        // the shoot flag.
        Player.position = new Vector3(0, 0, -30);
        Engine.Step();
        Assert.False(anim.GetBool("EnemyShoot"));
        // Two 60-point hits: the first leaves 40 on the slider and the second kills the turret,
        // which turns off its collider and detaches it from its parent.
        turret.ReduceEnemyHealth(60);
        Assert.Equal(40, turret.healthSlider.value);
        turret.ReduceEnemyHealth(60);
        Assert.True(anim.GetBool("EnemyDead"));
        Assert.False(turret.GetComponent<CapsuleCollider>().enabled);
        Assert.Null(turret.transform.parent);
        DiesIntoABlast(turret, turret.mainCanvas, 3);
    }

    [Fact]
    public void TurretRangeIsASquaredDistanceAndShotsAreTwoFireRatesApart()
    {
        Level(1);
        // Silences the level's helicopter so that the only health loss comes from the turret.
        Scenes.helis[0].ReduceEnemyHeliHealth(50);
        // The player stands at z = -21 and then at z = -19, that is 51 and 49 units from z = 30.
        // The turret's reach must lie between the two.
        Player.position = new Vector3(0, 0, 30 - 51);
        Engine.Run(2);
        Assert.Equal(100, Health);
        Player.position = new Vector3(0, 0, 30 - 49);
        Engine.Run(2);
        // Two seconds in range cost 4 health. After gameOver is set, two more seconds cost
        // nothing.
        Assert.Equal(96, Health);
        Scenes.manager.gameOver = true;
        Engine.Run(2);
        Assert.Equal(96, Health);
    }

    [Fact]
    public void EnemyDeathIsHandledOnce()
    {
        Level(1);
        // Each enemy is hit twice. Only one blast may appear and the robot's slider must stop at 0
        // rather than go negative.
        Scenes.turret.ReduceEnemyHealth(100);
        Scenes.turret.ReduceEnemyHealth(100);
        EnemyFireGroundedRobot robot = Scenes.robots[1].eFG;
        robot.ReduceEnemyHealth(100);
        robot.ReduceEnemyHealth(100);
        Engine.Step();
        Assert.Single(Clones("Blast"));
        Assert.Equal(0, robot.healthSlider.value);
    }

    [Fact]
    public void EnemyBulletHurtsThePlayerItHitsAndOtherwiseExpires()
    {
        Level(1);
        Calm();
        GameObject bullet = Scenes.turret.bullet;
        // Both bullets start at z = 5. One heads along -z toward the origin, the other straight
        // up. After 0.3 s only the first is gone and health is 98, and the upward one expires by
        // 3.3 s.
        GameObject hit = Object.Instantiate(bullet, new Vector3(0, 0, 5), Quaternion.LookRotation(new Vector3(0, 0, -1)));
        GameObject miss = Object.Instantiate(bullet, new Vector3(0, 0, 5), Quaternion.LookRotation(Vector3.up));
        Engine.Run(0.3f);
        Assert.Equal(98, Health);
        Assert.False(hit);
        Assert.True(miss);
        Engine.Run(3);
        Assert.False(miss);
    }

    [Fact]
    public void MissileHurtsThePlayerWithAnImpactAtTheContactOrAtItself()
    {
        Level(1);
        Calm();
        GameObject rocket = Scenes.helis[0].rocket;
        // The rocket starts at y = 2.2, but the impact must appear at y = 2, where it touched. It
        // costs 10 health and the impact is cleared within 2 s.
        Object.Instantiate(rocket, new Vector3(0, 2.2f, 2.5f), Quaternion.LookRotation(new Vector3(0, 0, -1)));
        Engine.Run(0.1f);
        Assert.Equal(90, Health);
        Assert.Equal(2, Assert.Single(Clones("MissileImpact")).position.y);
        Engine.Run(2);
        Assert.Empty(Clones("MissileImpact"));
        Level(2);
        Scenes.helis[1].ReduceEnemyHeliHealth(50);
        // In level 2 the rocket travels until it is destroyed, at most 1 s, and the impact must
        // sit at the rocket's own final position.
        GameObject missile = Object.Instantiate(rocket, new Vector3(0, 0, 8), Quaternion.LookRotation(new Vector3(0, 0, -1)));
        RunUntil(() => !missile, 1);
        Assert.Equal(90, Health);
        Assert.Equal(missile.transform.position, Assert.Single(Clones("MissileImpact")).position);
    }

    [Fact]
    public void DamageableEnemyDiesIntoABlast()
    {
        Level(1);
        EnemyDamage target = Scenes.target;
        // The slider drops to 20 after 10 damage, so the target starts at 30. A further 25 would
        // give -5, but health must stop at 0.
        target.ReduceEnemyHealth(10);
        Assert.Equal(20, target.healthSlider.value);
        target.ReduceEnemyHealth(25);
        Assert.Equal(0, target.enemyHealth);
        DiesIntoABlast(target, target.mainCanvas, 0.5f);
    }

    [Fact]
    public void HelicopterAimsAtThePlayerFiresRocketsAndDies()
    {
        Level(1);
        Scenes.turret.ReduceEnemyHealth(100);
        EnemyHeliShooter heli = Scenes.helis[0];
        Transform gun = heli.transform.GetChild(0);
        // The gun and the health canvas must both face the player, within 0.05 of the normalized
        // direction.
        Assert.True(Vector3.Distance((Player.position - gun.position).normalized, gun.forward) < 0.05f);
        Assert.True(Vector3.Distance((Player.position - heli.mainCanvas.transform.position).normalized, heli.mainCanvas.transform.forward) < 0.05f);
        Engine.Run(2);
        Assert.Equal(90, Health);
        heli.ReduceEnemyHeliHealth(50);
        DiesIntoABlast(heli, heli.mainCanvas, 0.5f);
    }

    [Fact]
    public void RocketLaunchWaitsWithDistanceAndTheReloadSpacesThem()
    {
        Level(1);
        Scenes.turret.ReduceEnemyHealth(100);
        EnemyHeliShooter heli = Scenes.helis[0];
        // Stopping the route and stepping once fixes the pivot, so the raycast distance stays
        // valid. Launch is expected 0.1–0.22 s after distance × 0.018; a 20-unit hit, for example,
        // gives 0.46–0.58 s.
        heli.GetComponent<WayPoints>().move = false;
        Engine.Step();
        Transform pivot = heli.WeaponsPivot[0].transform;
        Physics.Raycast(pivot.position, pivot.forward, out RaycastHit hit);
        float delay = hit.distance * 0.018f;
        RunUntil(() => Missiles() > 0, 3);
        Assert.InRange(Time.time, 0.1f + delay, 0.22f + delay);
        float first = Time.time;
        // Waiting for the first rocket to vanish before detecting the next one makes the second
        // launch measurable, about 2 s after the first.
        RunUntil(() => Missiles() == 0, 3);
        RunUntil(() => Missiles() > 0, 3);
        Assert.Equal(2, Time.time - first, 1);
    }

    [Fact]
    public void HelicopterFliesItsRouteOnceAndStops()
    {
        Level(1);
        WayPoints route = Scenes.helis[0].GetComponent<WayPoints>();
        // On reaching index 1 the helicopter must be within 3.1 units of waypoint 0. When the
        // route disables itself the index is back at 0 and the helicopter no longer moves.
        RunUntil(() => route.currentTargetIndex == 1, 10);
        Assert.True(Vector3.Distance(route.transform.position, route.wayPoints[0].position) < 3.1f);
        RunUntil(() => !route.enabled, 10);
        Assert.Equal(0, route.currentTargetIndex);
        Vector3 end = route.transform.position;
        Engine.Run(1);
        Assert.Equal(end, route.transform.position);
    }

    [Fact]
    public void AWaypointCountsOnceAndThePlayerStopsTheFlight()
    {
        Level(1);
        WayPoints route = Scenes.helis[0].GetComponent<WayPoints>();
        RunUntil(() => route.currentTargetIndex == 1, 10);
        Engine.Run(2);
        // Returning to waypoint 0 after it was counted must not advance the index again.
        route.transform.position = route.wayPoints[0].position;
        Engine.Step();
        Assert.Equal(1, route.currentTargetIndex);
        Level(2);
        route = Scenes.helis[1].GetComponent<WayPoints>();
        // In level 2 the player halts the flight within 8 s: move is false, the body is kinematic
        // and z rounds to 5.
        Engine.Run(8);
        Assert.False(route.move);
        Assert.True(route.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(5, route.transform.position.z, 0);
    }

    [Fact]
    public void EnemyRobotPatrolsLocksOnShootsAndDies()
    {
        Level(1);
        Calm();
        EnemyRobotShooter enemy = Scenes.robots[0];
        Animator anim = enemy.eRM.animator;
        Vector3 point = Scenes.manager.enemyWayPoints.GetChild(0).position;
        float before = Vector3.Distance(enemy.transform.position, point);
        Engine.Run(3);
        Assert.True(anim.GetBool("StartWalk") && Vector3.Distance(enemy.transform.position, point) < before);
        // Leaves one waypoint and puts the robot on it. Running on a worker thread with a 5-second
        // wall-clock wait turns an endless patrol loop into a failure instead of a hang.
        enemy.wayPoint.wP = new[] { enemy.wayPoint.wP[0] };
        enemy.transform.position = point;
        Assert.True(System.Threading.Tasks.Task.Run(() => Engine.Run(1)).Wait(5000), "a single waypoint hangs the patrol");
        // At 18 units along -x the robot must lock on and turn off its sphere collider within one
        // step.
        Player.position = enemy.transform.position - new Vector3(18, 0, 0);
        Engine.Step();
        Assert.True(enemy.isTarget && !enemy.GetComponent<SphereCollider>().enabled);
        RunUntil(() => anim.GetBool("Shoot"), 3);
        Engine.Run(1.1f);
        Assert.True(Health < 100 && Logged("sound: robot gun from EnemyRobot"));
        // Death sets Dead, turns off movement and the agent, and makes the body non-kinematic.
        // After 3.1 s the robot is gone and the first objective's child is shown.
        enemy.eFG.ReduceEnemyHealth(100);
        Assert.True(anim.GetBool("Dead"));
        Assert.False(enemy.eRM.enabled || enemy.agent.enabled || enemy.GetComponent<Rigidbody>().isKinematic);
        Assert.False(enemy.GetComponent<bl_MiniMapItem>().markerShown);
        Engine.Run(3.1f);
        Assert.False(enemy);
        Assert.True(Scenes.manager.objectives[0].GetChild(0).gameObject.activeSelf);
        Assert.Contains(Scenes.robots.Skip(1), r => r.eRM.animator.GetFloat("Idle") != 0);
        EnemyRobotShooter knocked = Scenes.robots[1];
        // DisableThings on another robot must mark it dead and give it upward velocity.
        knocked.DisableThings();
        Assert.True(knocked.eFG.dead && knocked.GetComponent<Rigidbody>().velocity.y > 0);
    }

    [Fact]
    public void EnemyRobotStopsWhenOverOrDeadDropsShootingOnPauseAndShootsAHighPlayerFromWhereItStands()
    {
        Level(1);
        Calm();
        EnemyRobotShooter enemy = Scenes.robots[0];
        Animator anim = enemy.eRM.animator;
        // With gameOver set the robot must not start walking, even after 3 s.
        Scenes.manager.gameOver = true;
        Engine.Run(3);
        Assert.False(anim.GetBool("StartWalk"));
        Scenes.manager.gameOver = false;
        Player.position = enemy.transform.position - new Vector3(12, 0, 0);
        RunUntil(() => anim.GetBool("Shoot"), 2);
        // Pausing must clear Shoot within 0.6 s.
        Scenes.manager.gamePaused = true;
        Engine.Run(0.6f);
        Assert.False(anim.GetBool("Shoot"));
        Scenes.manager.gamePaused = false;
        // A player 60 units straight above must still be shot at, with the agent stopped and no
        // walking.
        Player.position = enemy.transform.position + new Vector3(0, 60, 0);
        Engine.Run(0.6f);
        Assert.True(anim.GetBool("Shoot") && enemy.agent.isStopped);
        Assert.False(anim.GetBool("StartWalk") || enemy.GetComponent<SphereCollider>().enabled);
        // After death, a player 40 units away must not set the robot walking.
        enemy.eFG.ReduceEnemyHealth(100);
        Player.position = enemy.transform.position - new Vector3(40, 0, 0);
        Engine.Run(1);
        Assert.False(anim.GetBool("StartWalk"));
    }

    [Fact]
    public void EnemyRobotReloadsWhileShootingAndResumes()
    {
        Level(1);
        Calm();
        EnemyRobotShooter enemy = Scenes.robots[0];
        Animator anim = enemy.eRM.animator;
        Player.position = enemy.transform.position - new Vector3(12, 0, 0);
        float start = Time.time;
        // Reload must start 7.9–11.1 s into continuous shooting, with Shoot off meanwhile.
        // RunUntil's elapsed time shows the reload lasts about 3 s, after which Shoot returns.
        RunUntil(() => anim.GetBool("Reload"), 12);
        Assert.InRange(Time.time - start, 7.9f, 11.1f);
        Assert.False(anim.GetBool("Shoot"));
        Assert.Equal(3, RunUntil(() => !anim.GetBool("Reload"), 4), 1);
        Assert.True(anim.GetBool("Shoot"));
    }
}
