using UnityEngine;

namespace GameUtils{
    /// <summary>
    /// Builds and removes the levels, beside GameManager: the level prefab with its maze and
    /// enemies, the player on the level's start cell (1, 1), and the turrets of its EnemySpawner.
    /// Once a level's enemies are all gone it tells GameManager the level is complete.
    /// </summary>
    public class LevelManager: MonoBehaviour {
        [HideInInspector]
        public float levelTimer; // seconds spent in the current level

        GameObject activeLevel;
        bool levelRunning;

        /// <summary>
        /// Levels 1 and 2 have a prefab; any other level sets up nothing. The player is created on
        /// level 1 and moved to the start of each later level.
        /// </summary>
        public void SetupScene(int level) {
            GameManager gm = GameManager.instance;
            GameObject levelPrefab = level == 1 ? gm.level1 : level == 2 ? gm.level2 : null;
            if (levelPrefab == null)
                return;

            activeLevel = Instantiate(levelPrefab);
            if (level == 1)
                gm.player = Instantiate(gm.playerPrefab);
            gm.player.transform.position = GridGenerator.GridToWorld(1, 1);
            Camera.main.GetComponent<CameraController>().UpdatePlayerInstance();

            EnemySpawner spawner = activeLevel.GetComponent<EnemySpawner>();
            spawner.playerTransform = gm.player.transform;
            spawner.SpawnEnemies();

            levelTimer = 0;
            levelRunning = true;
        }

        public void CompleteLevel(int level) {
            DestroyActiveLevel();
            SetupScene(level);
        }

        public void DestroyActiveLevel() {
            levelRunning = false;
            Destroy(activeLevel);
            foreach (GameObject enemy in GameObject.FindGameObjectsWithTag("Enemy"))
                Destroy(enemy);
        }

        void Update() {
            levelTimer += Time.deltaTime;
            if (levelRunning && GameObject.FindGameObjectsWithTag("Enemy").Length == 0) {
                levelRunning = false;
                GameManager.instance.CompleteLevel();
            }
        }
    }
}
