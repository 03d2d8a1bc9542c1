using System.Linq;
using GameUtils;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The engine stand-in is one world per process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game from the start's scenes and reaches level 1 with the controls back.</summary>
static class Play
{
    public static GameObject Player => GameManager.instance.player;
    public static T[] All<T>() => Object.FindObjectsOfType<T>();

    public static void Level1(int seed = 7)
    {
        Game.Start(seed);
        Game.Command("click Play");
        Engine.Run(2.2f);
    }

    // Puts a character on a cell; a body's position is its transform's.
    public static void Place(Component c, int x, int y) => c.transform.position = GridGenerator.GridToWorld(x, y);

    // The walkable neighbour of the start cell (1, 1): the maze always opens one.
    public static Vector2Int OpenNeighbour() =>
        GridGenerator.GetGrid()[2, 1] == GridState.Walkable ? new Vector2Int(2, 1) : new Vector2Int(1, 2);
}
