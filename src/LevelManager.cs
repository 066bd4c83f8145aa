/*
 * Runs the game's level flow through the static instance. Awake parses the levels text resource
 * into levels made of waves, each wave a list of subwaves of enemy ids. StartCurrentLevel loads
 * the level's scene and sets up UI and the player. Once StartPlay is called, Update watches for an
 * empty field and starts the SpawnNext chain, which spawns one enemy per step using the level's
 * delays and advances the wave, subwave and enemy pointers. When the waves run out, Update raises
 * the darkener and OnFadeOutComplete moves on to the next level or the menu. A missing player
 * leads to the game over popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelManager : MonoBehaviour
{
    public static LevelManager instance;

    /// <summary>
    /// Index into levels; it must stay below levels.Count whenever a level is started or an enemy
    /// is spawned.
    /// </summary>
    public int currentLevel;
    /// <summary>
    /// These three pointers name the next enemy SpawnNext will spawn. currentEnemy is 0 except
    /// while a subwave is partly spawned.
    /// </summary>
    public int currentWave;
    public int currentSubWave;
    public int currentEnemy;
    public GameObject playerPrefab;

    public GameObject enemy0;
    public GameObject enemy1;
    public GameObject enemy2;
    public GameObject enemy3;
    public GameObject enemy4;
    public GameObject enemy5;
    public GameObject enemy8;
    public GameObject enemy9;

    public GameObject controlsPopup;
    public GameObject gameOverPopup;
    public GameObject scoreOverlay;
    public GameObject playerHp;
    public GameObject level2Screen;
    public GameObject darkener;

    public AudioClip gameOverSound;

    public Texture2D menuCursor;
    public Texture2D gameCursor;

    bool isPlayInProgress = false;
    GameObject player;
    bool isPaused = false;
    bool isGameOver = false;

    /// <summary>
    /// Ids the levels file may use; the bossIds among them spawn at the origin through SpawnBoss
    /// rather than at a random edge.
    /// </summary>
    HashSet<int> validEnemyIds;
    HashSet<int> bossIds;

    Coroutine nextSpawnRoutine;
    Coroutine gameOverRoutine;
    /// <summary>
    /// Non-boss ids spawned since the last ClearLevel; SpawnRandomEnemy picks from these.
    /// </summary>
    HashSet<int> encounteredWaveEnemies;

    List<Level> levels;

    public LevelManager()
    {
        levels = new List<Level>();

        validEnemyIds = new HashSet<int>
        {
            0, 1, 2, 3, 4, 5, 8, 9
        };

        bossIds = new HashSet<int>
        {
            8, 9
        };

        encounteredWaveEnemies = new HashSet<int>();
    }

    void Awake()
    {
        // Other scripts reach the manager through this static field.
        instance = this;

        // set cursor
        Cursor.SetCursor(menuCursor, Vector2.zero, CursorMode.Auto);

        // parse data
        TextAsset levelsData = Resources.Load("levels") as TextAsset;

        Level level = null;
        List<List<int>> wave = null;
        List<int> subWave = new List<int>();

        // Both line endings are split and blank lines are dropped; each remaining line is either a
        // directive or one subwave.
        string[] lines = levelsData.text.Split(new[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string line in lines)
        {
            // A subwave is one enemy line. Whatever that line collected is filed into the current
            // wave before the next line is examined, so two consecutive enemy lines make two
            // subwaves.
            if (wave != null && subWave.Count > 0)
            {
                wave.Add(subWave);
                subWave = new List<int>();
            }

            // A level line such as 'Level1 0.5 3' uses its first word as the scene name and may
            // set enemySpawnDelay and subwaveSpawnDelay; the prefix check ignores case.
            if (line.StartsWith("level", StringComparison.OrdinalIgnoreCase))
            {
                // new level
                // save the last wave if not null
                if(level != null && wave != null)
                {
                    if (subWave.Count > 0)
                    {
                        wave.Add(subWave);
                        subWave = new List<int>();
                    }
                    // Empty waves are never stored, so every stored wave has at least one subwave
                    // holding at least one enemy.
                    if(wave.Count>0)
                    {
                        level.waves.Add(wave);
                    }
                }
                // create new level
                level = new Level();
                string[] options = line.Split(new[]{" "}, StringSplitOptions.RemoveEmptyEntries);
                level.sceneName = options[0];
                // get options
                if (options.Length > 1)
                {
                    // If TryParse rejects a value, it writes 0 into the field, replacing the
                    // default delay.
                    float.TryParse(options[1], out level.enemySpawnDelay);
                    if (options.Length > 2)
                    {
                        float.TryParse(options[2], out level.subwaveSpawnDelay);
                    }
                }
                levels.Add(level);
                // Enemy lines after a level line are skipped until a wave line opens a wave.
                wave = null;
            }
            else
            {
                // Lines before the first level line are ignored.
                if (level == null)
                    continue;

                if(line.StartsWith("wave",StringComparison.OrdinalIgnoreCase))
                {
                    // new wave
                    if(wave != null && wave.Count>0)
                    {
                        level.waves.Add(wave);
                    }
                    wave = new List<List<int>>();
                }
                else
                {
                    if (wave == null)
                        continue;
                    // this can only be a wave - parse it
                    foreach (char c in line)
                    {
                        // Each character is read on its own. A digit gives its value, while spaces
                        // and letters give -1; those and any digit outside validEnemyIds, such as
                        // 6, are dropped, so '0 1x9' yields 0, 1, 9.
                        int id = (int)char.GetNumericValue(c);
                        if(validEnemyIds.Contains(id))
                        {
                            subWave.Add(id);
                        }
                    }
                }
            }
        }

        // The loop files a subwave only when another line follows, so the last subwave and wave
        // are filed here.
        if(level!=null && wave != null)
        {
            if (subWave.Count > 0)
            {
                wave.Add(subWave);
            }
            if (wave.Count > 0)
            {
                level.waves.Add(wave);
            }
        }
    }

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Restarts from the first level with the score reset.
    /// </summary>
    public void ResetGame()
    {
        ClearLevel();
        currentLevel = 0;
        scoreOverlay.GetComponent<ScoreHandler>().Reset();

        StartCurrentLevel();
    }

    /// <summary>
    /// Only clears the field; no level is started again.
    /// </summary>
    public void ResetLevel()
    {
        ClearLevel();
    }

    /// <summary>
    /// A scene load happens only when the level's scene is not already active; the rest of the
    /// setup always runs in StartCurrentLevelReal.
    /// </summary>
    public void StartCurrentLevel()
    {
        // first of all configure the scene because player might not load yet
        if (SceneManager.GetActiveScene().name != levels[currentLevel].sceneName)
        {
            SceneManager.LoadScene(levels[currentLevel].sceneName);
        }

        StartCoroutine(StartCurrentLevelReal());
    }

    public IEnumerator StartCurrentLevelReal()
    {
        // wait for next update - this will let all the other scripts update scene in case of scene change
        yield return new WaitForFixedUpdate();

        // set cursor
        Cursor.SetCursor(gameCursor, new Vector2(44, 44), CursorMode.Auto);

        // play music
        SoundManager.instance.PlayMusic();

        // restart score
        scoreOverlay.GetComponent<ScoreHandler>().SetActWave(1);
        // The wave total comes from the parsed waves; SetActWave takes 1-based numbers.
        scoreOverlay.GetComponent<ScoreHandler>().SetMaxWaves(levels[currentLevel].waves.Count);

        // hide darkener
        darkener.SetActive(false);

        // show/hide ui elements
        if (currentLevel == 0)
            controlsPopup.SetActive(true);
        else
            level2Screen.SetActive(true);

        playerHp.SetActive(true);
        scoreOverlay.SetActive(true);
        // The player spawns at the origin, but waves wait until StartPlay sets isPlayInProgress.
        player = Instantiate(playerPrefab, Vector3.zero, Quaternion.identity);
    }

    public void StartPlay()
    {
        isPlayInProgress=true;
        scoreOverlay.GetComponent<ScoreHandler>().StartTimer();
    }

    /// <summary>
    /// Destroys the player and every Enemy-tagged object and rewinds the spawn pointers to the
    /// start of the level. currentLevel and the popups are left untouched.
    /// </summary>
    void ClearLevel()
    {
        // Stopping the pending spawn chain and game over keeps enemies and the game-over popup from
        // appearing after a reset.
        if (nextSpawnRoutine != null)
        {
            StopCoroutine(nextSpawnRoutine);
        }
        if (gameOverRoutine != null)
        {
            StopCoroutine(gameOverRoutine);
        }

        if (player)
        {
            DestroyObject(player);
        }
        foreach (var enemy in GameObject.FindGameObjectsWithTag("Enemy"))
        {
            DestroyObject(enemy);
        }

        currentWave = 0;
        currentSubWave = 0;
        currentEnemy = 0;
        encounteredWaveEnemies.Clear();

        isPaused = false;
        isGameOver = false;
        isPlayInProgress = false;

        scoreOverlay.GetComponent<ScoreHandler>().StopTimer();
    }

    /// <summary>
    /// The UI is hidden in ExitToMenuReal, after the menu scene load has had a fixed update to run.
    /// </summary>
    void ExitToMenu()
    {
        ClearLevel();
        SceneManager.LoadScene("MainMenu");
        StartCoroutine(ExitToMenuReal());
    }

    public IEnumerator ExitToMenuReal()
    {
        // wait for next update - this will let all the other scripts update scene in case of scene change
        yield return new WaitForFixedUpdate();

        Cursor.SetCursor(menuCursor, Vector2.zero, CursorMode.Auto);

        SoundManager.instance.StopMusic();

        playerHp.SetActive(false);
        controlsPopup.SetActive(false);
        gameOverPopup.SetActive(false);
        scoreOverlay.SetActive(false);
        level2Screen.SetActive(false);
        darkener.SetActive(false);
    }

    void Update()
    {
        // esc escapes game
        if(Input.GetKeyUp(KeyCode.Escape))
        {
            // Escape only leaves when the active scene's name matches a parsed level's scene.
            String activeSceneName = SceneManager.GetActiveScene().name;
            Level result = levels.Find(delegate (Level l)
            {
                return l.sceneName == activeSceneName;              // returns true if this inner line evaluates to true
            });

            if(result != null)
            {
                ExitToMenu();
            }
        }

        // Nothing below runs before StartPlay, after a game over, or during the level-complete
        // fade.
        if (!isPlayInProgress)
            return;

        // check for next wave spawn
        if (player)
        {
            // currentEnemy is 0 between subwaves as well. So if the field is cleared while a
            // subwave delay is pending, that routine is stopped and the next subwave spawns at
            // once.
            if (!isPaused && currentEnemy == 0)
            {
                if (GameObject.FindGameObjectsWithTag("Enemy").Length == 0)
                {
                    // current wave dead - spawn next
                    if(currentWave < levels[currentLevel].waves.Count && currentSubWave < levels[currentLevel].waves[currentWave].Count)
                    {
                        // still have spawns present
                        scoreOverlay.GetComponent<ScoreHandler>().SetActWave(currentWave+1);
                        if (nextSpawnRoutine != null)
                        {
                            StopCoroutine(nextSpawnRoutine);
                        }
                        // SpawnNext runs through at once and keeps its pending spawn in nextSpawnRoutine itself.
                        StartCoroutine(SpawnNext());
                    }
                    else
                    {
                        // completed the level
                        currentLevel++;
                        // this should be yet another screen - but we don't have any graphics so we will be using a fade out screen
                        // which will handle scene changes etc.
                        darkener.SetActive(true);
                        darkener.GetComponent<DarkenerScript>().Reset();
                        isPlayInProgress = false; // levelup screen now freezes the game
                        scoreOverlay.GetComponent<ScoreHandler>().StopTimer();
                    }
                }
            }
        }
        else
        {
            // A destroyed player ends play, unless the game over or controls popup is already
            // shown. The popup appears 1.5 s later, and the cleared isPlayInProgress keeps it from
            // being scheduled twice.
            if (!isGameOver && !gameOverPopup.activeInHierarchy && !controlsPopup.activeInHierarchy)
            {
                isGameOver = true;
                isPlayInProgress = false;
                scoreOverlay.GetComponent<ScoreHandler>().StopTimer();
                gameOverRoutine = StartCoroutine(ShowGameOver(1.5f));
            }
        }
    }

    /// <summary>
    /// After a level is completed, currentLevel already points past it, so reaching levels.Count
    /// means the last level is done and play returns to the menu.
    /// </summary>
    public void OnFadeOutComplete()
    {
        ClearLevel();

        // check for new level or game ending
        if (currentLevel < levels.Count)
        {
            StartCurrentLevel();
        }
        else
        {
            // game completed - exiting into menu
            ExitToMenu();
        }
    }

    /// <summary>
    /// Kept in gameOverRoutine so ClearLevel can cancel it during the delay.
    /// </summary>
    IEnumerator ShowGameOver(float delay = 0)
    {
        if(delay>0)
        {
            yield return new WaitForSeconds(delay);
        }
        gameOverPopup.SetActive(true);
        SoundManager.instance.StopMusic();
        SoundManager.instance.PlayOneShot(gameOverSound, 1.0f);
    }

    /// <summary>
    /// While set, Update starts no new wave, and any SpawnNext that reaches its wait loop holds
    /// there.
    /// </summary>
    public void Pause()
    {
        isPaused = true;
    }

    public void Resume()
    {
        isPaused = false;
    }

    /// <summary>
    /// Spawns the enemy the pointers name, then advances them and, while the wave has more enemies,
    /// schedules itself again. The pointers are read after the delay and the pause wait, so they
    /// must not be moved in the meantime.
    /// </summary>
    IEnumerator SpawnNext(float delay = 0)
    {
        if(delay>0)
        {
            yield return new WaitForSeconds(delay);
        }

        // A paused spawn waits until the game resumes.
        while (isPaused)
        {
            yield return null;
        }

        var actWave = levels[currentLevel].waves[currentWave];
        var actSubWave = actWave[currentSubWave];

        Debug.Log("Spawned normal at: " + Time.time);

        // spawn actual enemy
        int enemyId = actSubWave[currentEnemy];
        // Boss ids never enter the encountered set, so SpawnRandomEnemy never produces a boss.
        if (!bossIds.Contains(enemyId))
        {
            encounteredWaveEnemies.Add(enemyId);
            SpawnEnemyAtRandom(enemyId);
        }
        else
        {
            SpawnBoss(enemyId);
        }

        // cycle actual pointer
        currentEnemy++;

        // select next spawn pointer
        if (currentEnemy < actSubWave.Count)
        {
            nextSpawnRoutine = StartCoroutine(SpawnNext(levels[currentLevel].enemySpawnDelay));
        }
        else
        {
            currentEnemy = 0;
            currentSubWave++;
            if (currentSubWave < actWave.Count)
            {
                nextSpawnRoutine = StartCoroutine(SpawnNext(levels[currentLevel].subwaveSpawnDelay));
            }
            else
            {
                currentSubWave = 0;
                currentWave++;
            }
        }
    }

    /// <summary>
    /// Picks uniformly from encounteredWaveEnemies. Before any non-boss spawn, it falls back to the
    /// first id validEnemyIds enumerates.
    /// </summary>
    public void SpawnRandomEnemy()
    {
        int enemyId = validEnemyIds.ElementAt(0);
        if(encounteredWaveEnemies.Count>0)
        {
            enemyId = encounteredWaveEnemies.ElementAt(UnityEngine.Random.Range(0, encounteredWaveEnemies.Count));
        }

        SpawnEnemyAtRandom(enemyId);
    }

    public void SpawnBoss(int enemyId)
    {
        // Bosses appear at the origin; ids other than 8 and 9 spawn nothing.
        switch (enemyId)
        {
            case 8:
                Instantiate(enemy8, Vector3.zero, Quaternion.identity);
                break;
            case 9:
                Instantiate(enemy9, Vector3.zero, Quaternion.identity);
                break;
        }
    }

    public void SpawnEnemyAtRandom(int enemyId)
    {
        // do not spawn invalid or boss ids this way - we need a reference to the instance for spawning there
        if (!validEnemyIds.Contains(enemyId) || bossIds.Contains(enemyId))
            return;

        switch (enemyId)
        {
            case 0:
                SpawnEnemyAtRandom(enemy0);
                break;
            case 1:
                SpawnEnemyAtRandom(enemy1);
                break;
            case 2:
                SpawnEnemyAtRandom(enemy2);
                break;
            case 3:
                SpawnEnemyAtRandom(enemy3);
                break;
            case 4:
                SpawnEnemyAtRandom(enemy4);
                break;
            case 5:
                SpawnEnemyAtRandom(enemy5);
                break;
        }
    }

    /// <summary>
    /// Picks a point with x from -30 to 30 and z from -15 to 15. With atEdge, a side is chosen and
    /// the matching coordinate is pushed into a band spawnPadding wide; for example, padding 2 on
    /// side 0 gives z between -15 and -13 with x anywhere.
    /// </summary>
    public void SpawnEnemyAtRandom(GameObject enemy, bool atEdge = true)
    {
        Vector3 pos = Vector3.zero;
        pos.x = UnityEngine.Random.Range(-30.0f, 30.0f);
        pos.z = UnityEngine.Random.Range(-15.0f, 15.0f);
        if (atEdge)
        {
            // Random.Range with ints excludes the upper bound, so the side is 0 to 3.
            switch (UnityEngine.Random.Range(0, 4))
            {
                case 0: // up
                    pos.z = UnityEngine.Random.Range(-15.0f, -15.0f + levels[currentLevel].spawnPadding);
                    break;
                case 1: // down
                    pos.z = UnityEngine.Random.Range(15.0f - levels[currentLevel].spawnPadding, 15.0f);
                    break;
                case 2: // left
                    pos.x = UnityEngine.Random.Range(-30.0f, -30.0f + levels[currentLevel].spawnPadding);
                    break;
                case 3: // right
                    pos.x = UnityEngine.Random.Range(30.0f - levels[currentLevel].spawnPadding, 30.0f);
                    break;
            }
        }

        Instantiate(enemy, pos, Quaternion.identity);
    }

    /// <summary>
    /// One parsed level: waves nests waves, subwaves and enemy ids in that order. The delays are
    /// seconds passed to WaitForSeconds, and the parser never sets spawnPadding, so it stays 2.
    /// </summary>
    private class Level
    {
        public string sceneName;
        public List<List<List<int>>> waves;
        public float enemySpawnDelay = 1;
        public float subwaveSpawnDelay = 5;
        public float spawnPadding = 2;

        public Level()
        {
            waves = new List<List<List<int>>>();
        }
    }
}
