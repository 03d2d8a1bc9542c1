/*
 * Plays level 1 through Play.Level1 and checks walking, dashing, firing, parrying, pausing and
 * restarting by sending key and mouse commands and running engine time. Positions are in world
 * units, with the start cell (1,1) at (1,1). Tests that need room pick the d or w key toward
 * Play.OpenNeighbour.
 */
using System.Linq;
using CommandPattern;
using GameUtils;
using UnityEngine;
using Xunit;

public class PlayerTests
{
    static Vector2 At => Play.Player.transform.position;

    [Fact]
    public void WasdMovesThePlayerAndWallsStopIt()
    {
        Play.Level1();
        Vector2Int open = Play.OpenNeighbour();
        // OpenNeighbour gives (2,1) or (1,2). With (2,1) open, d heads into the open cell and w
        // faces the wall; otherwise the two keys swap.
        string toOpen = open.x == 2 ? "d" : "w", toWall = open.x == 2 ? "w" : "d";
        Game.Command("press " + toOpen);
        Engine.Run(0.2f);
        Game.Command("release " + toOpen);
        Assert.True(Vector2.Distance(At, new Vector2(1, 1)) > 0.7f);

        Game.Command("press a");
        Game.Command("press s");
        Game.Command("press " + toWall);
        Engine.Run(1);
        // Holding a, s and the wall key for a full second still leaves the player at 0.9 or more
        // on both axes and within 1.2 of the start.
        Assert.True(At.x >= 0.9f && At.y >= 0.9f && Vector2.Distance(At, new Vector2(1, 1)) < 1.2f);
    }

    [Fact]
    public void DashMovesFurtherOncePerCooldownAndLeavesFadingAfterImages()
    {
        Play.Level1();
        int Shown() => Play.All<SpriteRenderer>().Count(r => r.gameObject.name == "AfterImage");
        string toOpen = Play.OpenNeighbour().x == 2 ? "d" : "w";
        Game.Command("press " + toOpen);
        Vector2 from = At;
        Game.Command("press space");
        // No engine time runs between the press and this check, so the dash moves the player more
        // than 0.3 at once.
        Assert.True(Vector2.Distance(At, from) > 0.3f);
        Game.Command("release " + toOpen);
        Engine.Run(0.5f);
        Assert.Equal(0, Shown());

        Game.Command("press space");
        Assert.Equal(1, Shown());
        Engine.Run(0.1f);
        // A press 0.1 s after a dash adds no image, but one 0.4 s after does, so the cooldown ends
        // within that gap and the old image has faded by then.
        Game.Command("press space");
        Assert.Equal(1, Shown());
        Engine.Run(0.3f);
        Assert.Equal(0, Shown());
        Game.Command("press space");
        Assert.Equal(1, Shown());
    }

    [Fact]
    public void FireShootsAtThePointerAndHurtsAnEnemyAndIncreaseAttackSpeedRaisesTheRate()
    {
        Play.Level1();
        EnemyShoot turret = Play.All<EnemyShoot>()[0];
        Vector2Int open = Play.OpenNeighbour();
        Play.Place(turret, open.x, open.y);
        Vector3 cam = Camera.main.transform.position;
        // Screen pixels are the world offset from the camera times 60, plus (400, 300), so an
        // offset of (1, 0) gives 460, 300.
        Game.Command($"mouse {(open.x - cam.x) * 60 + 400} {(open.y - cam.y) * 60 + 300}");
        Game.Command("press mouse0");
        Engine.Run(0.2f);
        Assert.Equal(80, turret.GetComponent<GameCharacter>().health);
        Assert.Contains(("bullet", 1f), AudioSource.played);

        Play.Player.GetComponent<CharacterMovement>().IncreaseAttackSpeed(8);
        Engine.Run(0.25f);
        // Fire is still held, so the faster rate destroys the turret within 0.25 s. A destroyed
        // Unity object compares equal to null.
        Assert.True(turret == null);
    }

    [Fact]
    public void ParryingSendsAnEnemyShotBackAndStopsFiringUntilItEnds()
    {
        Play.Level1();
        EnemyShoot turret = Play.All<EnemyShoot>()[0];
        GameCharacter target = turret.GetComponent<GameCharacter>();
        Vector2Int open = Play.OpenNeighbour();
        Play.Place(turret, open.x, open.y);
        void Shoot() => new ShootCommand(turret.transform, (At - (Vector2)turret.transform.position).normalized, 8, turret.projectile, "Enemy").Execute();

        Game.Command("press mouse0");
        Game.Command("press mouse1");
        int shots = AudioSource.played.Count;
        Shoot();
        Engine.Run(0.3f);
        Assert.Equal(80, target.health);
        Assert.Equal(120, Play.Player.GetComponent<GameCharacter>().health);
        // Only one new sound plays in 0.3 s while both buttons are held, so firing is held off
        // during the parry and resumes after it ends.
        Assert.Equal(shots + 1, AudioSource.played.Count);
        Engine.Run(0.3f);
        Assert.False(Play.Player.GetComponentInChildren<Parry>().isParrying || Play.Player.GetComponent<CharacterMovement>().isParrying);
        Assert.True(AudioSource.played.Count > shots + 1);
        Game.Command("release mouse0");
        Game.Command("release mouse1");

        Game.Command("press e");
        Game.Command("release e");
        Assert.Equal(CharacterState.Parrying, Play.Player.GetComponent<CharacterStateHandler>().state);
        Shoot();
        Engine.Run(0.4f);
        // The shot parried with e takes the turret from 80 to 40, and within 0.4 s the state falls
        // to Vulnerable.
        Assert.Equal(40, target.health);
        Assert.Equal(CharacterState.Vulnerable, Play.Player.GetComponent<CharacterStateHandler>().state);
    }

    [Fact]
    public void EscapePausesTimeAndResumeContinues()
    {
        Play.Level1();
        string screen = Game.Command("press escape");
        Assert.Contains("paused", screen);
        Assert.Contains("panel PauseImage (alpha 1.00)", screen);
        Assert.True(Cursor.visible);
        float time = Time.time;
        Vector3 enemy = Play.All<BomberAI>()[0].transform.position;
        Engine.Run(1);
        // While paused, a second of engine time moves neither the clock nor a bomber.
        Assert.Equal(time, Time.time);
        Assert.Equal(enemy, Play.All<BomberAI>()[0].transform.position);

        screen = Game.Command("click Resume");
        Assert.DoesNotContain("PauseImage", screen);
        Assert.Equal(1, Time.timeScale);
        Assert.True(Time.time > time);
    }

    [Fact]
    public void RestartReloadsTheGameScene()
    {
        Play.Level1();
        Game.Command("press d");
        GameManager old = GameManager.instance;
        string screen = Game.Command("press r");
        Assert.NotSame(old, GameManager.instance);
        Assert.Contains("LevelText: Level 1", screen);
        // The player moved with d first, so this shows that the reload put it back on the start
        // cell.
        Assert.Contains("Player cell (1,1) pos (1.00, 1.00)", screen);
    }
}
