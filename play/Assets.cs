// Builds in code the prefabs that the Unity editor would hold (no scenes or prefabs are written here)
// and registers each with Resources.Add. Art and sounds are blank, named placeholders.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public static class Assets
{
    /// <summary>
    /// Each Register takes its object and its whole hierarchy out of the scene, so the object lives
    /// on only in Resources. Objects built earlier are handed by reference to later ones (hpBar,
    /// goo, skullShot, the enemies, the player), so a block has to come after every block whose
    /// object it uses.
    /// </summary>
    public static void Build()
    {
        Register(Obj("DeathFx"));
        // The HpBar object is kept so that each enemy's HealthHandler can point its hpBarObject at
        // it.
        GameObject hpBar = Register(Obj("HpBar"));

        GameObject player = Obj("Player", null, "Player");
        HealthHandler playerHealth = player.AddComponent<HealthHandler>();
        playerHealth.maxHp = 10;
        playerHealth.deathSound = Clip("player death");
        // ThirdPersonUserControl.Awake calls Spawned on the HealthHandler of the same object, so
        // the player needs the HealthHandler added above.
        player.AddComponent<ThirdPersonUserControl>();
        player.AddComponent<CapsuleCollider>();
        Register(player);

        GameObject goo = Obj("Goo");
        goo.AddComponent<GooLogic>().damage = 1;
        // The collider is what lets the engine's overlap test send OnTriggerEnter to and from the
        // goo.
        goo.AddComponent<CapsuleCollider>();
        Register(goo);

        GameObject skullShot = Obj("SkullShot");
        skullShot.AddComponent<SkullBulletLogic>();
        Obj("Gfx", skullShot);
        // SkullBulletLogic finds this child by the exact name "Explosion", sets its collider
        // radius to the shot's range and activates it when the shot lands. The child starts
        // inactive, so its collider causes no contact while the shot is in flight.
        GameObject explosion = Obj("Explosion", skullShot);
        explosion.AddComponent<ExplosionMessenger>();
        explosion.AddComponent<CapsuleCollider>();
        explosion.SetActive(false);
        Register(skullShot);

        // A null bullet makes Enemy build a melee enemy, and any bullet object makes a ranged one.
        // The id only builds the name, so 2 gives "Enemy2".
        BasicEnemyAI enemy0 = Enemy<BasicEnemyAI>(0, 1.2f, null, hpBar);
        Enemy1AI enemy1 = Enemy<Enemy1AI>(1, 1.2f, null, hpBar);
        enemy1.gooTrailDistance = 1;
        enemy1.goo = goo;
        BasicEnemyAI enemy2 = Enemy<BasicEnemyAI>(2, 8, Bullet<BulletLogic2>("Bullet2"), hpBar);
        // With a stoppingDistance of 0, the agent keeps moving until it is on its destination.
        OwlLogic enemy3 = Enemy<OwlLogic>(3, 0, null, hpBar);
        BasicEnemyAI enemy4 = Enemy<BasicEnemyAI>(4, 8, Bullet<BulletLogic>("Bullet4"), hpBar);
        BasicEnemyAI enemy5 = Enemy<BasicEnemyAI>(5, 8, Bullet<PierceBulletLogic>("Bullet5"), hpBar);
        Boss0AI enemy8 = Enemy<Boss0AI>(8, 1.5f, null, hpBar);
        // The minion is the Enemy0 object built above.
        enemy8.minion = enemy0.gameObject;
        // The skull shot is passed as the bullet, so Enemy9 takes Enemy's ranged branch: its
        // attack state sends OnRangedFire and it gets a muzzle_node.
        Boss1AI enemy9 = Enemy<Boss1AI>(9, 10, skullShot, hpBar);
        enemy9.splashRange = 2;
        // The loop overrides what Enemy set: the two bosses get score 10 and maxHp 20 instead of
        // 3.
        foreach (BasicEnemyAI boss in new BasicEnemyAI[] { enemy8, enemy9 })
        {
            boss.score = 10;
            boss.GetComponent<HealthHandler>().maxHp = 20;
        }

        GameObject managers = Obj("Managers");
        // The MainCamera tag is how Camera.main finds this camera. Placed 20 units up, it maps a
        // point at y 0 to screen depth 20 in WorldToScreenPoint.
        GameObject camera = Obj("Main Camera", managers, "MainCamera");
        camera.AddComponent<Camera>();
        camera.transform.localPosition = new Vector3(0, 20, 0);

        GameObject sound = Obj("SoundManager", managers);
        // SoundManager plays this clip as the music, and it sends one-shots through the same
        // source.
        sound.AddComponent<AudioSource>().clip = Clip("music");
        sound.AddComponent<SoundManager>();

        GameObject score = Obj("Score", managers);
        score.AddComponent<ScoreHandler>();
        // Each label object gets its label as both name and tag. Program.Command reads their Text
        // in child order: ScoreUI, TimeUI, WaveUI.
        foreach (string label in new[] { "ScoreUI", "TimeUI", "WaveUI" })
            Obj(label, score, label).AddComponent<Text>();

        GameObject playerHp = Obj("PlayerHp", managers);
        playerHp.AddComponent<Canvas>();
        // ThirdPersonUserControl looks this object up with GameObject.Find("RageBar"), so the name
        // has to stay.
        GameObject rageBar = Obj("RageBar", playerHp);
        RageBarHandler rage = rageBar.AddComponent<RageBarHandler>();
        rage.frontTransform = Obj("Front", rageBar).AddComponent<RectTransform>();
        rage.frontTransform.sizeDelta = new Vector2(200, 20);
        rage.minWidth = 20;
        rage.ornamentFront = Obj("Ornament", rageBar);
        rage.ornamentFront.SetActive(false);

        LevelManager levelManager = Obj("Arena", managers).AddComponent<LevelManager>();
        levelManager.playerPrefab = player;
        levelManager.enemy0 = enemy0.gameObject;
        levelManager.enemy1 = enemy1.gameObject;
        levelManager.enemy2 = enemy2.gameObject;
        levelManager.enemy3 = enemy3.gameObject;
        levelManager.enemy4 = enemy4.gameObject;
        levelManager.enemy5 = enemy5.gameObject;
        levelManager.enemy8 = enemy8.gameObject;
        levelManager.enemy9 = enemy9.gameObject;
        // The popups start inactive. Program.Command lists whichever of them are active after each
        // frame.
        levelManager.controlsPopup = Popup("ControlsPopup", managers);
        levelManager.gameOverPopup = Popup("GameOverPopup", managers);
        levelManager.level2Screen = Popup("Level2Screen", managers);
        levelManager.darkener = Popup("Darkener", managers);
        // DarkenerScript.Reset waits fadeTime, 1 s unless changed, then calls
        // LevelManager.OnFadeOutComplete.
        levelManager.darkener.AddComponent<DarkenerScript>();
        levelManager.scoreOverlay = score;
        levelManager.playerHp = playerHp;
        levelManager.gameOverSound = Clip("game over");
        // The cursor textures carry only a name, and the engine's Cursor.SetCursor has an empty
        // body.
        levelManager.menuCursor = new Texture2D { name = "menu cursor" };
        levelManager.gameCursor = new Texture2D { name = "game cursor" };
        // Registering the root last takes the camera, UI and LevelManager out of the scene
        // together, because Engine.Remove recurses through children.
        Register(managers);
    }

    // Enemies spawn, then run at the player and attack within stoppingDistance: melee without a bullet.
    static T Enemy<T>(int id, float stoppingDistance, GameObject bullet, GameObject hpBar) where T : BasicEnemyAI, new()
    {
        // Every enemy is tagged "Enemy" and named from its id, so 9 gives "Enemy9", which is also
        // its Resources path.
        GameObject enemy = Obj("Enemy" + id, null, "Enemy");
        // The agent stops moving once it is stoppingDistance from its destination, so 8 keeps a
        // shooter 8 units away.
        enemy.AddComponent<NavMeshAgent>().stoppingDistance = stoppingDistance;
        T ai = enemy.AddComponent<T>();
        ai.bullet = bullet;
        ai.bulletSpeed = 10;
        ai.meleeHitSound = Clip("melee hit");
        ai.rangedShotSound = Clip("shot");
        // Every enemy gets 3 hp here, and Build then raises the two bosses to 20.
        HealthHandler health = enemy.AddComponent<HealthHandler>();
        health.maxHp = 3;
        health.hpBarObject = hpBar;
        health.deathSound = Clip("enemy death");
        Obj("HpBarPos", enemy);
        enemy.AddComponent<CapsuleCollider>();

        GameObject gfx = Obj("Gfx", enemy);
        Animator animator = gfx.AddComponent<Animator>();
        // On entering a state, the Animator sends that state's message upwards from Gfx, so the
        // enemy's scripts on the parent receive it. The first state is "spawn", so Spawned is the
        // first message.
        animator.clipEvents = new Dictionary<string, string>
        {
            { "spawn", "Spawned" },
            { "attack", bullet == null ? "OnMeleeHitStart" : "OnRangedFire" },
            { "summon", "OnSummon" }
        };
        // Summoning is checked before Attack: both true gives "summon", Attack alone gives
        // "attack", and neither gives "run".
        animator.nextState = a => a.GetBool("Summoning") ? "summon" : a.GetBool("Attack") ? "attack" : "run";
        if (bullet == null)
        {
            GameObject meleeHit = Obj("MeleeHit", Obj("MeleeRoot", enemy));
            meleeHit.AddComponent<MeleeHitMessanger>();
            // The melee collider has radius 1 and starts disabled. The engine tests only enabled
            // colliders, so this one makes no contact until something enables it.
            CapsuleCollider meleeCollider = meleeHit.AddComponent<CapsuleCollider>();
            meleeCollider.radius = 1;
            meleeCollider.enabled = false;
        }
        else
        {
            // A ranged enemy still gets a MeleeHit child, placed directly under the enemy and
            // without a collider. Its muzzle_node sits 1 unit above Gfx.
            Obj("MeleeHit", enemy);
            Obj("muzzle_node", gfx).transform.localPosition = new Vector3(0, 1, 0);
        }
        Register(enemy);
        return ai;
    }

    static GameObject Bullet<T>(string name) where T : BulletLogic, new()
    {
        GameObject bullet = Obj(name);
        bullet.AddComponent<T>();
        bullet.AddComponent<CapsuleCollider>().radius = 0.3f;
        Obj("Gfx", bullet);
        // The registered object is returned, so each enemy's bullet field refers to it, for
        // example the "Bullet2" object for Enemy2.
        return Register(bullet);
    }

    static GameObject Popup(string name, GameObject parent)
    {
        GameObject popup = Obj(name, parent);
        popup.SetActive(false);
        return popup;
    }

    static GameObject Obj(string name, GameObject parent = null, string tag = "Untagged")
    {
        // Unless given, the tag is "Untagged", and a null parent leaves the object at the root.
        GameObject go = new GameObject(name) { tag = tag };
        go.transform.parent = parent?.transform;
        return go;
    }

    static GameObject Register(GameObject prefab)
    {
        // Registering a second object under the same name would replace the first in Resources.
        Resources.Add(prefab.name, prefab);
        return prefab;
    }

    static AudioClip Clip(string name)
    {
        // Each clip carries only its name, which is what the engine's AudioSource prints.
        return new AudioClip { name = name };
    }
}
