using System.Collections.Generic;
using System.Linq;
using GameUtils;
using Pathfinding;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class LevelTests
{
    static void KillEnemies()
    {
        foreach (GameCharacter enemy in Play.All<GameCharacter>().Where(c => c.CompareTag("Enemy")))
            enemy.health = 0;
        Engine.Frame();
        Engine.Frame();
    }

    // Takes the other enemies out of the way.
    static void LeaveOnly(Component enemy)
    {
        foreach (GameCharacter other in Play.All<GameCharacter>().Where(c => c.CompareTag("Enemy") && c.gameObject != enemy.gameObject))
            Object.Destroy(other.gameObject);
        Engine.Frame();
    }

    [Fact]
    public void PlayBuildsLevel1WithPlayerAndEnemiesAndHandsBackControlsAfterTheTitle()
    {
        Game.Start(7);
        string screen = Game.Command("click Play");
        Assert.Contains("LevelText: Level 1", screen);
        Assert.Contains("Player cell (1,1)", screen);
        Assert.Equal(6, Play.All<EnemyShoot>().Length);
        Assert.Single(Play.All<RangeAI>());
        Assert.Single(Play.All<BomberAI>());
        Assert.Equal(Play.Player, Camera.main.GetComponent<CameraController>().player);

        Game.Command("press d");
        Game.Command("release d");
        Engine.Run(2.2f);
        Assert.Equal(1f, Play.Player.transform.position.x);
        Assert.True(GameObject.Find("LevelImage").GetComponentInParent<CanvasGroup>().alpha < 1);
        Game.Command("press d");
        Engine.Run(0.2f);
        Assert.True(Play.Player.transform.position.x > 1.5f);
        Assert.True(Camera.main.transform.position.x > 1.3f);

        Assert.All(Play.All<EnemyShoot>(), t => Assert.Equal(GridState.Walkable, GridGenerator.GetGrid()[(int)t.transform.position.x, (int)t.transform.position.y]));
        int shots = AudioSource.played.Count(p => p.clip == "bullet");
        Engine.Run(1);
        Assert.True(AudioSource.played.Count(p => p.clip == "bullet") >= shots + 6);
    }

    [Fact]
    public void EveryMazeIsClosedAndItsFreeCellsAllReachable()
    {
        Play.Level1(3);
        GridState[,] grid = GridGenerator.GetGrid();
        int w = grid.GetLength(0), h = grid.GetLength(1);
        for (int x = 0; x < w; x++)
            Assert.True(grid[x, 0] == GridState.OBSTRUCTED && grid[x, h - 1] == GridState.OBSTRUCTED);
        for (int y = 0; y < h; y++)
            Assert.True(grid[0, y] == GridState.OBSTRUCTED && grid[w - 1, y] == GridState.OBSTRUCTED);
        var seen = new HashSet<(int, int)> { (1, 1) };
        var open = new Queue<(int x, int y)>(seen);
        while (open.Count > 0)
        {
            var (x, y) = open.Dequeue();
            foreach (var n in new[] { (x + 1, y), (x - 1, y), (x, y + 1), (x, y - 1) })
                if (grid[n.Item1, n.Item2] == GridState.Walkable && seen.Add(n))
                    open.Enqueue(n);
        }
        Assert.Equal(grid.Cast<GridState>().Count(s => s == GridState.Walkable), seen.Count);
        Assert.Equal(grid.Cast<GridState>().Count(s => s == GridState.OBSTRUCTED), Play.All<BoxCollider2D>().Count(c => c.gameObject.layer == LayerMask.NameToLayer("Obstructed")));
    }

    [Fact]
    public void ClearingBothLevelsScoresEachAndEndsInGameCompleted()
    {
        Play.Level1();
        Engine.Run(1.5f); // the title's fade-out ends first
        KillEnemies();
        Assert.Contains("sound PlayerDeath", Game.Command("show"));
        Engine.Run(1.5f);
        string screen = Game.Command("show");
        Assert.Contains("LevelText: Level 2", screen);
        Assert.Contains("ScoreText: Score: 2000", screen);
        Assert.Equal(17, GridGenerator.GetGrid().GetLength(0));
        Assert.Equal(new Vector2(1, 1), (Vector2)Play.Player.transform.position);
        Assert.Equal(6, Play.All<EnemyShoot>().Length);

        GameManager.instance.levelScript.levelTimer = 150;
        Assert.Equal(1480, GameManager.instance.CompletedLevelScore(2));
        GameManager.instance.levelScript.levelTimer = 49;
        KillEnemies();
        screen = Game.Command("show");
        Assert.Contains("GameOverText: Game Completed", screen);
        Assert.Contains("FinalScoreText: Score: 6000", screen);
        Engine.Run(1.5f);
        Assert.Null(Object.FindObjectOfType<GridGenerator>());
    }

    [Fact]
    public void PlayerDeathShowsGameOverAndPlayAgainStartsAfresh()
    {
        Play.Level1();
        Play.Player.GetComponent<GameCharacter>().health = 0;
        Engine.Frame();
        string screen = Game.Command("show");
        Assert.Contains("GameOverText: Game Over", screen);
        Assert.Contains("FinalScoreText: Score: 0", screen);
        Assert.Contains("sound PlayerDeath", screen);
        Assert.False(Play.Player.activeSelf);

        GameManager old = GameManager.instance;
        screen = Game.Command("click PlayAgain");
        Assert.NotSame(old, GameManager.instance);
        Assert.Contains("LevelText: Level 1", screen);
        Assert.Contains("HUDScoreText: Score: 0", screen);
        Assert.Contains("hearts: 3", screen);
    }

    [Fact]
    public void BombHurtsOnlyWithin1Point8Units()
    {
        Play.Level1();
        GameCharacter near = Play.All<EnemyShoot>()[0].GetComponent<GameCharacter>(), far = Play.All<EnemyShoot>()[1].GetComponent<GameCharacter>();
        GameObject bombPrefab = GameManager.instance.level1.GetComponentInChildren<BomberAI>().bomb;
        foreach (GameCharacter target in new[] { near, far })
        {
            float off = target == near ? 1.7f : 1.9f;
            GameObject bomb = Object.Instantiate(bombPrefab, target.transform.position + new Vector3(off, 0), Quaternion.identity);
            bomb.GetComponent<BombUpdate>().SetTargetTransform(target.transform);
        }
        Engine.Run(1.5f);
        Assert.Equal(1f, Play.All<BombUpdate>()[0].GetComponent<Renderer>().material.GetFloat("_Pulse"));
        Engine.Run(1.2f);
        Assert.Contains(("Explosion", 1f), AudioSource.played);
        Assert.Equal(-1880, near.health);
        Assert.Equal(120, far.health);
    }

    [Fact]
    public void RangeEnemyShootsOnSightWithinItsRangeAndOtherwiseChasesAlongTheSeekersPath()
    {
        Play.Level1();
        RangeAI range = Play.All<RangeAI>().Single();
        LeaveOnly(range);
        Vector2Int open = Play.OpenNeighbour();
        Play.Place(range, open.x, open.y);
        bool Shot() => Play.All<ProjectileCollision>().Any(p => p.firingUnitTag == "Enemy" && Vector2.Distance(p.transform.position, range.transform.position) < 0.5f);
        bool ShotWithin60Frames()
        {
            for (int i = 0; i < 60 && !Shot(); i++)
                Engine.Frame();
            return Shot();
        }
        range.provokeRange = 0.5f;
        Assert.False(ShotWithin60Frames());
        range.provokeRange = 30;
        Assert.True(ShotWithin60Frames());

        Play.Place(range, 11, 7);
        Engine.Run(0.1f);
        Path before = null, after = null;
        Seeker seeker = range.GetComponent<Seeker>();
        seeker.StartPath(range.transform.position, Play.Player.transform.position, p => before = p);
        Engine.Run(3);
        seeker.StartPath(range.transform.position, Play.Player.transform.position, p => after = p);
        Assert.True(after.vectorPath.Count < before.vectorPath.Count - 2);
    }

    [Fact]
    public void BomberThatLostThePlayerChasesHimAgainWhenHeComesBack()
    {
        Play.Level1();
        BomberAI bomber = Play.All<BomberAI>().Single();
        LeaveOnly(bomber);
        bomber.explodeRange = 0;
        Vector2Int open = Play.OpenNeighbour();
        Vector2 start = new Vector2(1, 1), twoCellsOn = start + new Vector2(open.x - 1, open.y - 1) * 2;
        bomber.transform.position = twoCellsOn;
        Engine.Run(1.04f); // stopped by the player, just after a fresh path to him
        Play.Player.transform.position = twoCellsOn;
        Engine.Run(0.36f); // reaches the path's end, provoked
        Play.Place(Play.Player.transform, 11, 7); // out of range: its path updates stop
        Engine.Run(0.6f);
        Play.Player.transform.position = twoCellsOn; // back in sight and range
        Engine.Run(1);
        Assert.True(Vector2.Distance(bomber.transform.position, start) > 0.6f);
    }

    [Fact]
    public void BomberNextToThePlayerPlantsABombThatKillsIt()
    {
        Play.Level1();
        BomberAI bomber = Play.All<BomberAI>().Single();
        Vector2Int open = Play.OpenNeighbour();
        Play.Place(bomber, open.x, open.y);
        Engine.Run(0.1f);
        Assert.Single(Play.All<BombUpdate>());
        Engine.Run(2.5f);
        Assert.Contains(("Explosion", 1f), AudioSource.played);
        Assert.Contains("GameOverText: Game Over", Game.Command("show"));
    }
}
