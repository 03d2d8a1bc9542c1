using UnityEngine;
using UnityEngine.Jobs;

public class EnemySpawner : MonoBehaviour
{
    public GameObject grid;
    public GameObject Enemy;
    public Transform playerTransform;

    private GridState[,] gridArr;

    // Start is called before the first frame update
    void Start()
    {
    }

    public void SpawnEnemies()
    {
        gridArr = GridGenerator.GetGrid();

        int rowLen = gridArr.GetLength(0);
        int colLen = gridArr.GetLength(1);

        // Six enemies per call; if no cell is walkable the retry loop never ends.
        for (int i = 0; i < 6; i++)
        {
            int x;
            int y;
            do
            {
                // Random.Range on ints excludes the max, so every row and column can be picked;
                // the loop runs until it lands on a walkable cell.
                x = Random.Range(0, rowLen);
                y = Random.Range(0, colLen);
            } while (gridArr[x, y] != GridState.Walkable);
            Vector2 pos = GridGenerator.GridToWorld(x, y);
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
