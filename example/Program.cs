// The start: does Unity's part for the game. It builds the scenes and prefabs (Scenes), loads the
// menu, reads one command a line and prints the screen after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using GameUtils;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Game
{
    /// <summary>
    /// Each key is the name of a GameObject that click looks for and also the action run when that
    /// object exists; Screen lists the keys whose objects are present as the buttons line.
    /// </summary>
    static readonly Dictionary<string, Action> buttons = new Dictionary<string, Action>
    {
        ["Play"] = () => Object.FindObjectOfType<MainMenu>().PlayGame(),
        ["Quit"] = () => Object.FindObjectOfType<MainMenu>().QuitGame(),
        ["Resume"] = () => Object.FindObjectOfType<Loader>().ResumeGame(),
        ["PlayAgain"] = () => Object.FindObjectOfType<Loader>().PlayAgain(),
        ["MainMenu"] = () => Object.FindObjectOfType<Loader>().BackToMainMenu(),
    };

    /// <summary>
    /// Counts the entries of AudioSource.played already reported, so that each Screen prints only
    /// later ones; Start sets it back to zero.
    /// </summary>
    static int heard;

    public static void Start(int seed)
    {
        heard = 0;
        // Interpolated output such as times, volumes and positions uses the current culture, so
        // this keeps a decimal point, e.g. time 1.50, on any locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.Reset();
        // GridGenerator.Carve shuffles its directions with Random.Range, so the same seed gives
        // the same mazes.
        UnityEngine.Random.InitState(seed);
        Scenes.Register();
        // Scene 0 is the menu that Scenes.Register assigns; two frames then run before the first
        // screen is printed.
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        Engine.Frame();
        Engine.Frame();
    }

    /// <summary>
    /// mouse0 and mouse1 name the mouse buttons and every other word is a keyboard control, e.g.
    /// press w sends &lt;Keyboard&gt;/w, which Controls binds to MoveUp.
    /// </summary>
    static string Control(string key) =>
        key == "mouse0" ? "<Mouse>/leftButton" : key == "mouse1" ? "<Mouse>/rightButton" : "<Keyboard>/" + key;

    /// <summary>Runs one typed command, then a frame (or the seconds waited), and gives the screen.</summary>
    public static string Command(string line)
    {
        // Runs of spaces are dropped, so an empty line gives no words, FirstOrDefault returns null
        // and the default case prints the help.
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float F(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
        string said = "";
        switch (w.FirstOrDefault())
        {
            case "press":
            case "release":
                InputAction.Send(Control(w[1]), w[0] == "press");
                break;
            case "mouse":
                InputAction.Send("<Mouse>/position", true, new Vector2(F(1), F(2)));
                break;
            case "click":
                // The name must be in the table and its GameObject on the screen; otherwise the
                // message goes before the screen, and the frame still runs.
                if (buttons.ContainsKey(w[1]) && GameObject.Find(w[1]) != null)
                    buttons[w[1]]();
                else
                    said = "no button " + w[1] + " on the screen\n";
                break;
            case "slider":
                // Music or SFX picks a slider Scenes.MainMenu built; after the value is set the
                // options menu applies it, and any word but Music goes to the SFX update.
                GameObject.Find(w[1] + "VolumeOption").GetComponent<Slider>().value = F(2);
                OptionsMenu options = Object.FindObjectOfType<OptionsMenu>();
                if (w[1] == "Music") options.UpdateMusicVolume(); else options.UpdateSFXVolume();
                break;
            case "wait":
                // wait advances by its own seconds and returns at once, without the single frame
                // the other commands get.
                Engine.Run(F(1));
                return Screen();
            case "show":
                return Screen();
            default:
                return "commands: press|release KEY, mouse X Y, click BUTTON, slider Music|SFX VALUE, wait SECONDS, show\n";
        }
        Engine.Frame();
        return said + Screen();
    }

    static string Cell(Vector3 p) => $"({Mathf.RoundToInt(p.x)},{Mathf.RoundToInt(p.y)})";

    public static string Screen()
    {
        // The first line, e.g. scene 1, time 3.25, paused, where paused appears only while
        // timeScale is exactly zero.
        var s = new StringBuilder($"scene {UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex}, time {Time.time:0.00}{(Time.timeScale == 0 ? ", paused" : "")}\n");
        foreach (Text t in Object.FindObjectsOfType<Text>().Where(t => !string.IsNullOrEmpty(t.text)))
            s.Append($"  {t.gameObject.name}: {t.text}\n");
        foreach (TextMeshProUGUI t in Object.FindObjectsOfType<TextMeshProUGUI>())
            s.Append($"  {t.gameObject.name}: {t.text}\n");
        foreach (string panel in new[] { "LevelImage", "PauseImage", "GameOverImage" }.Where(p => GameObject.Find(p) != null))
            s.Append($"  panel {panel} (alpha {GameObject.Find(panel).GetComponentInParent<CanvasGroup>()?.alpha ?? 1:0.00})\n");
        s.Append("  buttons: " + string.Join(" ", buttons.Keys.Where(b => GameObject.Find(b) != null)) + "\n");
        GameObject health = GameObject.Find("Health");
        if (health != null)
            s.Append($"  hearts: {Enumerable.Range(0, health.transform.childCount).Count(i => health.transform.GetChild(i).gameObject.activeSelf)}\n");
        Camera cam = Camera.main;
        if (cam != null)
            s.Append($"  camera {(Vector2)cam.transform.position}\n");
        foreach (GameCharacter c in Object.FindObjectsOfType<GameCharacter>())
        {
            Vector3 p = c.transform.position;
            // Puts the character 60 per world unit from (400, 300), the camera's spot: x 5 with
            // the camera at x 3 gives 2 × 60 + 400 = 520.
            string screen = cam == null ? "" : $" screen ({(p.x - cam.transform.position.x) * 60 + 400:0},{(p.y - cam.transform.position.y) * 60 + 300:0})";
            CharacterMovement m = c.GetComponent<CharacterMovement>();
            s.Append($"  {c.gameObject.name} cell {Cell(p)} pos {(Vector2)p}{screen} health {c.health}{(m != null && m.isParrying ? " parrying" : "")}\n");
        }
        foreach (ProjectileCollision p in Object.FindObjectsOfType<ProjectileCollision>())
            s.Append($"  projectile of {p.firingUnitTag} at {(Vector2)p.transform.position}\n");
        foreach (BombUpdate b in Object.FindObjectsOfType<BombUpdate>())
            s.Append($"  bomb at {(Vector2)b.transform.position}\n");
        // Only plays since the last screen are shown; identical entries are merged, so three of
        // one clip at one volume print once with x3.
        foreach (var sound in AudioSource.played.Skip(heard).GroupBy(p => p))
            s.Append($"  sound {sound.Key.clip} at volume {sound.Key.volume:0.00}{(sound.Count() > 1 ? " x" + sound.Count() : "")}\n");
        heard = AudioSource.played.Count;
        AudioSource track = BGSoundScript.Instance?.GetComponentInChildren<Music>().GetComponent<AudioSource>();
        if (track != null && track.isPlaying)
            s.Append($"  music playing at volume {track.volume:0.00}\n");
        // The map is drawn only while a GridGenerator exists, since Map reads the last level's
        // grid.
        if (Object.FindObjectOfType<GridGenerator>() != null)
            Map(s);
        return s.ToString();
    }

    // The maze, top row first: # wall, P player, R range enemy, B bomber, T turret, * projectile, o bomb.
    static void Map(StringBuilder s)
    {
        GridState[,] grid = GridGenerator.GetGrid();
        char[,] map = new char[grid.GetLength(0), grid.GetLength(1)];
        for (int x = 0; x < grid.GetLength(0); x++)
            for (int y = 0; y < grid.GetLength(1); y++)
                map[x, y] = grid[x, y] == GridState.OBSTRUCTED ? '#' : '.';
        void Put(Component c, char mark)
        {
            Vector2Int g = GridGenerator.WorldToGrid(c.transform.position);
            if (g.x >= 0 && g.y >= 0 && g.x < map.GetLength(0) && g.y < map.GetLength(1))
                map[g.x, g.y] = mark;
        }
        // Later marks overwrite earlier ones on a cell, so the player's P hides an enemy or
        // projectile there and an enemy hides a projectile.
        foreach (ProjectileCollision p in Object.FindObjectsOfType<ProjectileCollision>()) Put(p, '*');
        foreach (BombUpdate b in Object.FindObjectsOfType<BombUpdate>()) Put(b, 'o');
        foreach (EnemyShoot e in Object.FindObjectsOfType<EnemyShoot>()) Put(e, 'T');
        foreach (RangeAI e in Object.FindObjectsOfType<RangeAI>()) Put(e, 'R');
        foreach (BomberAI e in Object.FindObjectsOfType<BomberAI>()) Put(e, 'B');
        foreach (CharacterMovement p in Object.FindObjectsOfType<CharacterMovement>()) Put(p, 'P');
        // Rows run from the highest y down because y grows upward; Level1's 13 by 9 maze prints as
        // 9 lines of 13 characters.
        for (int y = map.GetLength(1) - 1; y >= 0; y--)
        {
            s.Append("  ");
            for (int x = 0; x < map.GetLength(0); x++)
                s.Append(map[x, y]);
            s.Append('\n');
        }
    }

    static void Main(string[] args)
    {
        // A seed argument makes a run repeatable; without one the tick count varies each run.
        Start(args.Length > 0 ? int.Parse(args[0]) : Environment.TickCount);
        Console.Write(Screen());
        string line;
        // Reading stops at end of input or once Engine.quit is set; each command is echoed after >
        // before its result.
        while (!Engine.quit && (line = Console.ReadLine()) != null)
            Console.Write("> " + line + "\n" + Command(line));
    }
}
