// The start program, standing in for the Unity host: it builds the prefabs, loads the menu scene,
// boots the game and reads typed commands in place of the scenes' buttons and the keyboard.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    static void Main()
    {
        Start();
        string line;
        while ((line = Console.ReadLine()) != null)
            Console.WriteLine(Command(line));
    }

    public static void Start()
    {
        SceneManager.LoadScene("MainMenu");
        Assets.Build();
        Engine.Boot(typeof(LevelManager).Assembly);
    }

    // Runs one command and one frame, then tells what shows.
    public static string Command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        LevelManager levelManager = LevelManager.instance;
        switch (words.FirstOrDefault())
        {
            case "play":
                levelManager.gameOverPopup.SetActive(false);
                levelManager.ResetGame();
                break;
            case "start":
                levelManager.controlsPopup.SetActive(false);
                levelManager.level2Screen.SetActive(false);
                levelManager.StartPlay();
                break;
            case "pause":
                levelManager.Pause();
                break;
            case "resume":
                levelManager.Resume();
                break;
            case "esc":
                Input.Release(KeyCode.Escape);
                break;
            case "wait":
                Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            default:
                return "commands: play, start, pause, resume, esc, wait SECONDS";
        }
        Engine.Step();

        GameObject score = levelManager.scoreOverlay;
        string labels = score.activeSelf ? string.Join("  ", score.transform.Cast<Transform>().Select(t => t.GetComponent<Text>().text)) : "no HUD";
        var popups = new[] { levelManager.controlsPopup, levelManager.gameOverPopup, levelManager.level2Screen, levelManager.darkener };
        return labels + " | showing: " + string.Join(", ", popups.Where(p => p.activeSelf).Select(p => p.name));
    }
}
