// The editor's part, built in code: the two scenes and the prefabs the scripts expect, with the
// values an inspector would hold. Art is a blank SpriteRenderer.
using System.Linq;
using GameUtils;
using Pathfinding;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Every object is made here; the tag matters because scripts find Player, Enemy and MainCamera
    /// by tag.
    /// </summary>
    static GameObject New(string name, GameObject parent = null, string tag = "Untagged")
    {
        var g = new GameObject(name) { tag = tag };
        if (parent != null)
            g.transform.parent = parent.transform;
        return g;
    }

    static GameObject Sprite(string name, GameObject parent = null, string tag = "Untagged")
    {
        GameObject g = New(name, parent, tag);
        g.AddComponent<SpriteRenderer>();
        return g;
    }

    static void Box(GameObject g, float size, bool trigger = false)
    {
        BoxCollider2D box = g.AddComponent<BoxCollider2D>();
        box.size = new Vector2(size, size);
        box.isTrigger = trigger;
    }

    /// <summary>
    /// Projectiles are small triggers, so they report hits instead of stopping bodies; 40 damage is
    /// one heart, since ceil(health / 40) drops by one per hit, e.g. 120 to 80 is three hearts to
    /// two.
    /// </summary>
    static GameObject Projectile(string name)
    {
        GameObject p = Sprite(name);
        Box(p, 0.2f, true);
        p.AddComponent<Projectile>();
        p.AddComponent<ProjectileCollision>().damage = 40;
        return Engine.MakePrefab(p);
    }

    // A chasing enemy of a level, on a cell: body, collider, seeker and health.
    static GameObject Chaser(string name, GameObject level, int x, int y)
    {
        GameObject e = Sprite(name, level, "Enemy");
        e.transform.localPosition = new Vector3(x, y);
        // A 0.8 box fits a corridor between 1-unit walls: a wall one cell away is 1 unit off,
        // beyond the (0.8 + 1) / 2 = 0.9 that counts as overlap.
        Box(e, 0.8f);
        e.AddComponent<Rigidbody2D>().drag = 5;
        // The Seeker paths around colliders on the Obstructed layer, which Register gives the
        // walls.
        e.AddComponent<Seeker>();
        e.AddComponent<GameCharacter>();
        return e;
    }

    static GameObject Level(string name, int width, int height, GameObject wall, GameObject turret, GameObject enemyProjectile, GameObject bomb)
    {
        GameObject level = New(name);
        GridGenerator grid = level.AddComponent<GridGenerator>();
        (grid.width, grid.height, grid.wall) = (width, height, wall);
        EnemySpawner spawner = level.AddComponent<EnemySpawner>();
        (spawner.grid, spawner.Enemy) = (level, turret);
        // Cells with both coordinates odd are free in every maze.
        RangeAI range = Chaser("RangeEnemy", level, width - 2, 1).AddComponent<RangeAI>();
        (range.projectile, range.moveSpeed) = (enemyProjectile, 400);
        // On Level1 this puts the bomber on cell (11, 7), across from the range enemy on (11, 1)
        // and the player's start at (1, 1).
        Chaser("Bomber", level, width - 2, height - 2).AddComponent<BomberAI>().bomb = bomb;
        return Engine.MakePrefab(level);
    }

    /// <summary>
    /// Kept from Register until the game scene is built, since Game needs these two prefabs.
    /// </summary>
    static GameObject gameManager, afterImage;

    public static void Register()
    {
        // Layer 8 is named so NameToLayer finds it for the walls here and for the name lookups in
        // ProjectileCollision and the Seeker.
        LayerMask.layers[8] = "Obstructed";

        GameObject wall = Sprite("Wall");
        wall.layer = LayerMask.NameToLayer("Obstructed");
        Box(wall, 1);
        Engine.MakePrefab(wall);

        GameObject enemyProjectile = Projectile("EnemyProjectile");
        // Tagged Enemy, so LevelManager counts spawned turrets among the enemies that must be gone
        // before a level completes.
        GameObject turret = Sprite("Turret", null, "Enemy");
        Box(turret, 0.8f);
        EnemyShoot shoot = turret.AddComponent<EnemyShoot>();
        (shoot.projectile, shoot.attackSpeed) = (enemyProjectile, 0.3f);
        turret.AddComponent<GameCharacter>();
        Engine.MakePrefab(turret);

        GameObject bomb = Sprite("Bomb");
        bomb.AddComponent<BombUpdate>();
        Engine.MakePrefab(bomb);

        // The player is only a prefab; LevelManager instantiates it on level 1 and moves it on
        // later levels.
        GameObject player = Sprite("Player", null, "Player");
        Box(player, 0.8f);
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<Animator>();
        CharacterMovement movement = player.AddComponent<CharacterMovement>();
        (movement.movementSpeed, movement.distanceBetweenImages) = (4, 0.3f);
        movement.projectilePrefab = Projectile("PlayerProjectile");
        player.AddComponent<GameCharacter>();
        player.AddComponent<CharacterStateHandler>();
        // Parry sits on a child because its Awake looks for CharacterMovement on itself or a
        // parent.
        Sprite("Parry", player).AddComponent<Parry>();

        gameManager = New("GameManager");
        // GameManager and LevelManager share one object, which becomes a prefab handed to the game
        // scene's Loader.
        GameManager gm = gameManager.AddComponent<GameManager>();
        gameManager.AddComponent<LevelManager>();
        gm.playerPrefab = Engine.MakePrefab(player);
        gm.crossHair = Engine.MakePrefab(Sprite("Crosshair"));
        gm.postProcessingPrefab = Engine.MakePrefab(New("PostProcessing"));
        gm.level1 = Level("Level1", 13, 9, wall, turret, enemyProjectile, bomb);
        gm.level2 = Level("Level2", 17, 11, wall, turret, enemyProjectile, bomb);
        Engine.MakePrefab(gameManager);
        afterImage = Engine.MakePrefab(Sprite("AfterImage"));

        // Scene numbers are build indexes: 0 is the menu Program.Start loads first, 1 the game.
        Engine.scenes[0] = MainMenu;
        Engine.scenes[1] = Game;
    }

    static void MainMenu()
    {
        GameObject menu = New("Menu");
        menu.AddComponent<MainMenu>();
        // Play and Quit carry no components; Program's click finds them by name.
        New("Play", menu);
        New("Quit", menu);

        GameObject options = New("Options");
        options.AddComponent<OptionsMenu>();
        foreach (string option in new[] { "Music", "SFX" })
        {
            // The names match Program's slider command, which looks up Music or SFX followed by
            // VolumeOption.
            New(option + "VolumeOption", options).AddComponent<Slider>();
            New(option + "VolumeValueText", options).AddComponent<TextMeshProUGUI>().text = "100";
        }

        GameObject music = New("BGMusic");
        music.AddComponent<BGSoundScript>();
        AudioManager audio = music.AddComponent<AudioManager>();
        audio.sounds = new[] { "bullet", "Explosion", "PlayerDeath" }
            .Select(n => new Sound { name = n, clip = new AudioClip { name = n }, volume = 1, pitch = 1 }).ToArray();
        GameObject track = New("Track", music);
        // The AudioSource goes on before Music, whose Awake reads it; Track is a child so Program
        // reaches Music through GetComponentInChildren from the BGSoundScript instance.
        AudioSource source = track.AddComponent<AudioSource>();
        (source.clip, source.loop) = (new AudioClip { name = "Music" }, true);
        track.AddComponent<Music>();
    }

    static void Game()
    {
        New("Loader").AddComponent<Loader>().gameManager = gameManager;

        // The MainCamera tag is what Camera.main finds, and z -10 keeps the camera in front of the
        // 2D plane.
        GameObject camera = New("Main Camera", null, "MainCamera");
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraController>();

        New("HUDScoreText").AddComponent<Text>().text = "Score: 0";
        GameObject health = New("Health");
        health.AddComponent<HealthUI>();
        // Three Heart children for HealthUI to switch, one per 40 health.
        for (int i = 0; i < 3; i++)
            New("Heart", health);

        GameObject levelCanvas = New("LevelCanvas");
        levelCanvas.AddComponent<CanvasGroup>();
        GameObject levelImage = New("LevelImage", levelCanvas);
        New("LevelText", levelImage).AddComponent<Text>();
        New("ScoreText", levelImage).AddComponent<Text>().text = "Score: 0";

        GameObject pauseCanvas = New("PauseCanvas");
        // The pause panel exists from the start, but its group sits at alpha 0.
        pauseCanvas.AddComponent<CanvasGroup>().alpha = 0;
        New("Resume", New("PauseImage", pauseCanvas));

        GameObject gameOver = New("GameOverImage");
        New("GameOverText", gameOver).AddComponent<Text>();
        New("FinalScoreText", gameOver).AddComponent<Text>();
        New("PlayAgain", gameOver);
        New("MainMenu", gameOver);

        New("AfterImagePool").AddComponent<PlayerAfterImagePool>().afterImagePrefab = afterImage;
    }
}
