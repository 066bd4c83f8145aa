using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Records the player's HP fractions as HealthHandler sends them to PlayerHp.
public class HpRecorder : MonoBehaviour
{
    public List<float> values = new List<float>();

    /// <summary>
    /// Reached by name through the message path, not by a direct call, so the name must match what
    /// is sent; each call appends, so index 0 is the first reading.
    /// </summary>
    void OnNewHpPercent(float value)
    {
        values.Add(value);
    }
}

public class GameTests
{
    /// <summary>
    /// xUnit builds a new GameTests for every test, so this writer holds only that test's console
    /// lines once Boot points Console at it.
    /// </summary>
    StringWriter output = new StringWriter();
    List<float> playerHp;

    // The prefabs built, booted through Startup as the start program does.
    LevelManager Boot(string levels = null)
    {
        // Reset comes first, then the levels resource, then Program.Start, so start-up reads this
        // test's levels; with null the default levels stay.
        Engine.Reset();
        Console.SetOut(output);
        if (levels != null)
            Resources.Add("levels", new TextAsset(levels));
        Program.Start();
        // Added after start-up, so only HP fractions sent from here on are kept; the first, 1,
        // comes when play brings in the player.
        playerHp = GameObject.Find("PlayerHp").AddComponent<HpRecorder>().values;
        return LevelManager.instance;
    }

    // A level with the player in it, before play starts.
    LevelManager Play()
    {
        LevelManager levelManager = Boot();
        // Stops short of start, so no wave spawns and tests place enemies by hand.
        Program.Command("play");
        return levelManager;
    }

    static GameObject Spawn(GameObject prefab, float x)
    {
        // The tests keep the player at the origin, so x is the enemy's distance from it.
        return UnityEngine.Object.Instantiate(prefab, new Vector3(x, 0, 0), Quaternion.identity);
    }

    static GameObject[] Enemies(string name = null)
    {
        return GameObject.FindGameObjectsWithTag("Enemy").Where(e => name == null || e.name == name).ToArray();
    }

    static GameObject Player
    {
        get { return GameObject.FindGameObjectWithTag("Player"); }
    }

    static void StepUntil(Func<bool> done)
    {
        // Capped at 2000 steps, so a condition that never comes true fails the assert instead of
        // hanging.
        for (int i = 0; i < 2000 && !done(); i++)
            Engine.Step();
        Assert.True(done());
    }

    static void Clear()
    {
        foreach (GameObject enemy in Enemies())
            UnityEngine.Object.Destroy(enemy);
        // Destroy only queues the removal; this step lets it take effect before the next assert.
        Engine.Step();
    }

    [Fact]
    public void PlayAndStartSpawnTheFirstWave()
    {
        Play();
        Program.Command("start");
        // The default levels give the first level four waves.
        string shown = Program.Command("wait 3");
        Assert.NotEmpty(Enemies());
        Assert.Contains("Wave: 01/04", shown);
    }

    [Fact]
    public void LevelsFileDropsJunkAndReadsDelays()
    {
        Boot("skipped\n\nlevel1 0.5 2\n0\nwave\n0x0\n\n00\nwave\n0\nlevel2\nwave\n0\n");
        Program.Command("play");
        Program.Command("start");
        string shown = Program.Command("wait 4");
        // Substring(19) cuts off the prefix "Spawned normal at: ", leaving the spawn time.
        float[] times = output.ToString().Split('\n').Where(l => l.StartsWith("Spawned normal at: "))
            .Select(l => float.Parse(l.Substring(19))).ToArray();
        // Gaps of 0.5, 2 and 0.5 s match the header's two delays, 0.5 s between enemies of a row
        // and 2 s between rows; rounding to 2 places absorbs step error.
        Assert.Equal(new[] { 0.5, 2, 0.5 }, times.Skip(1).Select((t, i) => Math.Round(t - times[i], 2)));
        Assert.Equal(4, Enemies().Length);
        Assert.Contains("Wave: 01/02", shown);
    }

    [Fact]
    public void WavesSpawnByDelaysAndMoveOnWhenCleared()
    {
        // Rows 00 and 0 with 1 s inside a row and 3 s between rows spawn at 0, 1 and 4 s; wave 2
        // holds one Enemy8.
        Boot("level1 1 3\nwave\n00\n0\nwave\n8\n");
        Program.Command("play");
        Player.GetComponent<HealthHandler>().SetInvincible(true);
        Program.Command("start");
        // Cumulative times 0.9, 1.1, 3.9 and 4.1 s bracket the spawns at 1 and 4 s, so each 0.2 s
        // wait adds one enemy and each long wait none.
        foreach (float wait in new[] { 0.9f, 0.2f, 2.8f, 0.2f })
        {
            int before = Enemies().Length;
            Engine.Run(wait);
            Assert.Equal(wait > 0.5f ? before : before + 1, Enemies().Length);
            Vector3 p = Enemies().Last().transform.position;
            // A newly spawned enemy stands at the edge, with |x| at least 28 or |z| at least 13.
            Assert.True(wait > 0.5f || Math.Abs(p.x) >= 28 || Math.Abs(p.z) >= 13);
        }
        Assert.Contains("Wave: 01/02", Program.Command("wait 5"));
        Assert.Equal(3, Enemies().Length);
        Clear();
        // The extra step lets the cleared wave hand over to the next, whose Enemy8 appears at the
        // origin.
        Engine.Step();
        Assert.Equal(Vector3.zero, Enemies("Enemy8").Single().transform.position);
        Assert.Contains("Wave: 02/02", Program.Command("wait 0"));
    }

    [Fact]
    public void PauseHoldsTheNextWaveUntilResume()
    {
        Boot("level1 1 1\nwave\n00\nwave\n0\n");
        Program.Command("play");
        Program.Command("start");
        Program.Command("pause");
        Program.Command("wait 2");
        // While paused, two seconds bring one enemy rather than the row's two, and clearing it
        // does not advance the wave.
        Assert.Single(Enemies());
        Clear();
        Assert.Contains("Wave: 01/02", Program.Command("wait 2"));
        Assert.Empty(Enemies());
        // Resume spawns one enemy at once, with no time passing.
        Program.Command("resume");
        Assert.Single(Enemies());
        Clear();
        Assert.Contains("Wave: 02/02", Program.Command("wait 0.1"));
        Assert.Single(Enemies());
    }

    [Fact]
    public void CompletedLevelsFadeToTheNextThenToTheMenu()
    {
        Boot("level1 0 0\nwave\n0\nlevel2 0 0\nwave\n0\n");
        Program.Command("play");
        Program.Command("start");
        Clear();
        // The command text ends with the screen on show: the Darkener fade at once, Level2Screen
        // after about a second.
        Assert.EndsWith("showing: Darkener", Program.Command("wait 0"));
        Assert.EndsWith("showing: Level2Screen", Program.Command("wait 1.1"));
        Assert.Equal("level2", SceneManager.GetActiveScene().name);
        Program.Command("start");
        Clear();
        Assert.Equal("no HUD | showing: ", Program.Command("wait 1.2"));
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void KilledPlayerBringsTheGameOverPopup()
    {
        Boot("level1 1 1\nwave\n0\n");
        Program.Command("play");
        Program.Command("start");
        Program.Command("wait 2");
        Player.BroadcastMessage("OnHit", 10);
        Engine.Run(0.6f);
        Assert.True(Player == null);
        // Nothing shows one second after the death; the popup appears by 0.6 s later.
        Assert.EndsWith("showing: ", Program.Command("wait 1"));
        string shown = Program.Command("wait 0.6");
        Assert.EndsWith("showing: GameOverPopup", shown);
        Assert.Contains("TIME: 00:02", shown);
        Assert.Contains("music stopped\nsound: game over", output.ToString());
        // TIME stays at 00:02 five seconds on, so the clock stopped at the death.
        Assert.Contains("TIME: 00:02", Program.Command("wait 5"));
    }

    [Fact]
    public void EscapeAndResetClearTheLevel()
    {
        LevelManager levelManager = Boot("level1 0.5 1\nwave\n222\n");
        Program.Command("play");
        // Before start the random pick is Enemy0; after start, with the row 222, it adds a second
        // Enemy2 to the one the wave spawned.
        levelManager.SpawnRandomEnemy();
        Assert.Single(Enemies("Enemy0"));
        Clear();
        Program.Command("start");
        levelManager.SpawnRandomEnemy();
        Assert.Equal(2, Enemies("Enemy2").Length);
        levelManager.ResetLevel();
        Engine.Step();
        Assert.Empty(Enemies());
        Assert.True(Player == null);

        Program.Command("play");
        Program.Command("start");
        // Escape during play returns to MainMenu within 2 s with no enemies or player left; at the
        // menu a second esc changes nothing.
        Program.Command("esc");
        Assert.Equal("no HUD | showing: ", Program.Command("wait 2"));
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Empty(Enemies());
        Assert.True(Player == null);
        Assert.Equal("no HUD | showing: ", Program.Command("esc"));
    }

    [Fact]
    public void MeleeEnemyChasesStopsAndHitsOnce()
    {
        LevelManager levelManager = Play();
        GameObject enemy = Spawn(levelManager.enemy0, 10);
        Collider melee = enemy.transform.FindDeepChild("MeleeHit").GetComponent<Collider>();
        StepUntil(() => melee.enabled);
        // Enemy0 walks in from x = 10 and stops 1.2 from the player before its melee collider
        // turns on.
        Assert.Equal(1.2, enemy.transform.position.magnitude, 2);
        Assert.Equal(new[] { 1f }, playerHp);
        Engine.Step();
        // The collider stays on for one step only, so the hit lands once: HP goes from 1 to 0.9.
        Assert.False(melee.enabled);
        Assert.Equal(new[] { 1, 0.9f }, playerHp);
        Assert.Contains("sound: melee hit", output.ToString());
    }

    [Fact]
    public void ShooterBulletsFlyAtThePlayerAndGo()
    {
        LevelManager levelManager = Play();
        Spawn(levelManager.enemy4, 12);
        GameObject bullet = null;
        StepUntil(() => bullet = GameObject.Find("Bullet4"));
        Assert.Equal(1.5f, bullet.transform.position.y);
        Assert.True(Vector3.Angle(bullet.GetComponent<BulletLogic>().velocity, Vector3.left) < 0.1f);
        StepUntil(() => bullet == null);
        Assert.Equal(new[] { 1, 0.9f }, playerHp);
        Assert.Contains("sound: shot", output.ToString());

        // A bullet aimed past the player still goes by itself: present after 1.1 s, gone by 1.3 s.
        GameObject stray = UnityEngine.Object.Instantiate(levelManager.enemy4.GetComponent<BasicEnemyAI>().bullet, new Vector3(-5, 1.5f, 5), Quaternion.identity);
        stray.GetComponent<BulletLogic>().velocity = new Vector3(0, 0, 40);
        Engine.Run(1.1f);
        Assert.True(stray);
        Engine.Run(0.2f);
        Assert.False(stray);

        GameObject turned = Spawn(levelManager.enemy2.GetComponent<BasicEnemyAI>().bullet, 20);
        turned.GetComponent<BulletLogic>().velocity = new Vector3(0, 0, -10);
        Engine.Step();
        // Flying along -z, the Gfx child is turned -90 degrees about the forward axis.
        Assert.Equal(Quaternion.AngleAxis(-90, Vector3.forward), turned.transform.Find("Gfx").rotation);
    }

    [Fact]
    public void HitEnemiesDieOnceAndFillTheRageBar()
    {
        LevelManager levelManager = Play();
        GameObject enemy = Spawn(levelManager.enemy0, 20);
        Engine.Step();
        RageBarHandler rage = GameObject.Find("RageBar").GetComponent<RageBarHandler>();
        // Enemy0 dies on the third hit of 1; the fourth lands on a dying enemy and must not count
        // again.
        for (int i = 0; i < 4; i++)
            enemy.BroadcastMessage("OnHit", 1);
        Assert.Equal(92, rage.frontTransform.sizeDelta.x, 3);
        Assert.NotNull(GameObject.Find("DeathFx"));
        Engine.Run(0.5f);
        Assert.True(enemy.transform.Find("Gfx").localScale.x < 0.1f);
        Assert.Contains("SCORE: 00000001", Program.Command("wait 0.5"));
        Assert.True(enemy == null);
        Assert.Contains("sound: enemy death", output.ToString());

        GameObject other = Spawn(levelManager.enemy0, 20);
        Engine.Step();
        // Even hits of 0 feed the rage bar: after the earlier kill, five leave the front ornament
        // off and a sixth turns it on.
        for (int i = 0; i < 5; i++)
            other.BroadcastMessage("OnHit", 0);
        Assert.False(rage.ornamentFront.activeSelf);
        other.BroadcastMessage("OnHit", 0);
        Assert.True(rage.ornamentFront.activeSelf);
    }

    [Fact]
    public void HealthIgnoresHitsBeforeSpawnedAndWhileInvincible()
    {
        LevelManager levelManager = Play();
        GameObject enemy = Spawn(levelManager.enemy0, 20);
        HealthHandler health = enemy.GetComponent<HealthHandler>();
        // Ignored, since no step has yet passed since the spawn.
        health.OnHit(3);
        Engine.Step();
        health.SetInvincible(true);
        health.OnHit(3);
        health.SetInvincible(false);
        health.OnHit(2);
        health.OnHeal();
        health.OnHit(2);
        Assert.Null(GameObject.Find("DeathFx"));
        // Worked through: 2, a heal, then 2 and 1; death comes only now, so the heal restored full
        // health and enemy0 holds 3.
        health.OnHit(1);
        Assert.NotNull(GameObject.Find("DeathFx"));
    }

    [Fact]
    public void GooTrailHurtsOnceGrownAndFades()
    {
        LevelManager levelManager = Play();
        GameObject enemy = Spawn(levelManager.enemy1, 20);
        Engine.Run(2);
        // Goo is found among Untagged objects; in 2 s enemy1 leaves at least three, spaced 1 to
        // 1.1 apart.
        Vector3[] trail = GameObject.FindGameObjectsWithTag("Untagged").Where(g => g.name == "Goo").Select(g => g.transform.position).ToArray();
        Assert.True(trail.Length >= 3);
        for (int i = 1; i < trail.Length; i++)
            Assert.InRange((trail[i] - trail[i - 1]).magnitude, 1, 1.1);
        Clear();

        GameObject goo = levelManager.enemy1.GetComponent<Enemy1AI>().goo;
        GameObject growing = Spawn(goo, 0);
        GameObject grown = Spawn(goo, 5);
        Engine.Run(0.5f);
        Assert.Equal(new[] { 1f }, playerHp);
        Player.transform.position = new Vector3(5, 0, 0);
        // The grown goo at x = 5 hurts once and is used up, while the first 0.5 s of goo at the
        // origin did no harm.
        Engine.Run(0.5f);
        Assert.Equal(new[] { 1, 0.9f }, playerHp);
        Assert.False(grown);
        // Left alone, the goo lasts between 2.4 and 2.6 s in all.
        Engine.Run(1.4f);
        Assert.True(growing);
        Engine.Run(0.2f);
        Assert.False(growing);
    }

    [Fact]
    public void SummonerBossSummonsFourMinionsEveryInterval()
    {
        LevelManager levelManager = Play();
        levelManager.SpawnBoss(8);
        Engine.Run(1);
        Assert.Equal(4, Enemies("Enemy0").Length);
        // No new minions through 10 s; four more come by 11 s.
        Engine.Run(9);
        Assert.Equal(4, Enemies("Enemy0").Length);
        Engine.Run(1);
        Assert.Equal(8, Enemies("Enemy0").Length);
    }

    [Fact]
    public void SkullShotSplashesWhereThePlayerStood()
    {
        LevelManager levelManager = Play();
        Animator animator = Spawn(levelManager.enemy9, 14).GetComponentInChildren<Animator>();
        foreach (float playerZ in new[] { 1.5f, 5 })
        {
            GameObject shot = null;
            // The animator runs only until a shot exists, so each round fires once.
            animator.enabled = true;
            StepUntil(() => shot = GameObject.Find("SkullShot"));
            animator.enabled = false;
            Assert.Equal(Vector3.zero, shot.GetComponent<SkullBulletLogic>().endPos);
            Player.transform.position = new Vector3(0, 0, playerZ);
            StepUntil(() => shot == null);
            Player.transform.position = Vector3.zero;
        }
        // Only one of the two rounds, with the player 1.5 and then 5 from the landing point, hurts
        // the player.
        Assert.Equal(new[] { 1, 0.9f }, playerHp);
    }

    [Fact]
    public void OwlHitsThePlayerOnceAndDies()
    {
        LevelManager levelManager = Play();
        GameObject owl = Spawn(levelManager.enemy3, 6);
        string shown = Program.Command("wait 4");
        Assert.Equal(new[] { 1, 0.9f }, playerHp);
        Assert.Contains("SCORE: 00000001", shown);
        Assert.True(owl == null);
    }

    [Fact]
    public void PiercingBulletHitsEachTargetOnce()
    {
        LevelManager levelManager = Play();
        Spawn(levelManager.enemy0, -10);
        Spawn(levelManager.enemy0, -14);
        Engine.Step();
        GameObject bullet = Spawn(levelManager.enemy5.GetComponent<BasicEnemyAI>().bullet, -20);
        PierceBulletLogic logic = bullet.GetComponent<PierceBulletLogic>();
        // With 3 damage, enemy0's full health, the bullet passing through both enemies kills each
        // once for a score of 2.
        logic.targetTag = "Enemy";
        logic.damage = 3;
        logic.velocity = new Vector3(40, 0, 0);
        string shown = Program.Command("wait 0.5");
        Assert.Contains("SCORE: 00000002", shown);
        Assert.Equal(56, GameObject.Find("RageBar").GetComponent<RageBarHandler>().frontTransform.sizeDelta.x, 3);
    }

    [Fact]
    public void ScoreHudShowsScoreTimeAndWave()
    {
        Boot("level1 1 1\nwave\n0\nwave\n0\n");
        Program.Command("play");
        Player.GetComponent<HealthHandler>().SetInvincible(true);
        // The clock does not run before start: five seconds still show 00:00.
        Assert.Contains("TIME: 00:00", Program.Command("wait 5"));
        Program.Command("start");
        GameObject.Find("Score").GetComponent<ScoreHandler>().AddScore(5);
        // 125.7 s reads as 02:05, seconds truncated; score 5 is padded to eight digits, and the
        // wave stays 1 of 2 because nothing clears it.
        Assert.Contains("SCORE: 00000005  TIME: 02:05  Wave: 01/02", Program.Command("wait 125.7"));
    }
}
