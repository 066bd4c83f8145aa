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

    void OnNewHpPercent(float value)
    {
        values.Add(value);
    }
}

public class GameTests
{
    StringWriter output = new StringWriter();
    List<float> playerHp;

    // The prefabs built, booted through Startup as the start program does.
    LevelManager Boot(string levels = null)
    {
        Engine.Reset();
        Console.SetOut(output);
        if (levels != null)
            Resources.Add("levels", new TextAsset(levels));
        Program.Start();
        playerHp = GameObject.Find("PlayerHp").AddComponent<HpRecorder>().values;
        return LevelManager.instance;
    }

    // A level with the player in it, before play starts.
    LevelManager Play()
    {
        LevelManager levelManager = Boot();
        Program.Command("play");
        return levelManager;
    }

    static GameObject Spawn(GameObject prefab, float x)
    {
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
        for (int i = 0; i < 2000 && !done(); i++)
            Engine.Step();
        Assert.True(done());
    }

    static void Clear()
    {
        foreach (GameObject enemy in Enemies())
            UnityEngine.Object.Destroy(enemy);
        Engine.Step();
    }

    [Fact]
    public void PlayAndStartSpawnTheFirstWave()
    {
        Boot();
        Program.Command("play");
        Program.Command("start");
        string shown = Program.Command("wait 3");
        Assert.NotEmpty(Enemies());
        Assert.Contains("Wave: 01/04", shown);
    }
}
