using UnityEngine;
using UnityEngine.Jobs;

public class EnemySpawner : MonoBehaviour
{
    public GameObject grid;
    public GameObject Enemy;
    public Transform playerTransform;

    private int[,] gridArr;

    // Start is called before the first frame update
    void Start()
    {
    }

    public void SpawnEnemies()
    {
        TilemapDebug gridCreator = grid.GetComponent<TilemapDebug>();
        gridArr = grid.GetComponent<TilemapDebug>().getGrid();

        int rowLen = gridArr.GetLength(0);
        int colLen = gridArr.GetLength(1);

        // Six enemies per call; if no reachable cell holds 2 the retry loop never ends.
        for (int i = 0; i < 6; i++)
        {
            int x;
            int y;
            do
            {
                // Random.Range on ints excludes the max, so the last row and column are never
                // picked; the loop runs until it lands on a cell holding 2.
                x = Random.Range(0, rowLen - 1);
                y = Random.Range(0, colLen - 1);
            } while (gridArr[x, y] != 2);
            Vector2 pos = gridCreator.GridToWord(x, y);
            GameObject enemy = Instantiate(Enemy);
            enemy.transform.position = new Vector3(pos.x, pos.y);

            EnemyShoot enemyScript = enemy.GetComponent<EnemyShoot>();
            // Each spawned enemy is given the player to aim at.
            enemyScript.playerTransform = playerTransform;
        }

    }

    void FixedUpdate()
    {

    }

    private void Update()
    {
    }
}
