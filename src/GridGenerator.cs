using UnityEngine;

/// <summary>
/// Builds a level's random maze when the level is created: odd size, walls all round, corridors one
/// cell wide and every free cell reachable, with one wall object per obstructed cell. The static
/// members answer for the level created last. Cell (x, y) is centred x, y units from the level.
/// </summary>
public class GridGenerator : MonoBehaviour
{
    public int width = 13;
    public int height = 9;
    public GameObject wall;

    static GridGenerator current;
    GridState[,] grid;

    void Awake()
    {
        current = this;
        grid = new GridState[width, height];
        Carve(1, 1);
        for (int x = 0; x < width; x++)
            for (int y = 0; y < height; y++)
                if (grid[x, y] == GridState.OBSTRUCTED)
                    Instantiate(wall, GridToWorld(x, y), Quaternion.identity).transform.parent = transform;
    }

    // Depth-first: opens the cell, then each unvisited cell two steps away, in random order, through
    // the wall between them.
    void Carve(int x, int y)
    {
        grid[x, y] = GridState.Walkable;
        int[] dx = { 2, -2, 0, 0 }, dy = { 0, 0, 2, -2 };
        for (int i = 0; i < 4; i++)
        {
            int j = Random.Range(i, 4);
            (dx[i], dx[j], dy[i], dy[j]) = (dx[j], dx[i], dy[j], dy[i]);
            int nx = x + dx[i], ny = y + dy[i];
            if (nx > 0 && ny > 0 && nx < width - 1 && ny < height - 1 && grid[nx, ny] == GridState.OBSTRUCTED)
            {
                grid[x + dx[i] / 2, y + dy[i] / 2] = GridState.Walkable;
                Carve(nx, ny);
            }
        }
    }

    public static GridState[,] GetGrid()
    {
        return current.grid;
    }

    public static Vector2Int WorldToGrid(Vector3 position)
    {
        Vector3 local = position - current.transform.position;
        return new Vector2Int(Mathf.RoundToInt(local.x), Mathf.RoundToInt(local.y));
    }

    public static Vector2 GridToWorld(int x, int y)
    {
        return current.transform.position + new Vector3(x, y);
    }
}
