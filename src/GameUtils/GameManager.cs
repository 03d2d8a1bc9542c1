/*
 * Runs the level flow through a shared singleton. Awake registers the instance and finds the
 * score, level and pause UI. Each scene load calls InitGame, which shows the level banner, spawns
 * a crosshair, builds the level and locks player input until a timed fade-out unlocks it.
 * CompleteLevel adds a time-based score and raises the level counter. It then either fades to the
 * next level or, at level 3, ends the game through GameOver, whose fade-in destroys the active
 * level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Assertions;

namespace GameUtils{
    public class GameManager: MonoBehaviour {
        public static GameManager instance;
        /// <summary>
        /// Current level number, starting at 1, used for the banner text, SetupScene and scoring.
        /// </summary>
        int level = 1;

        [HideInInspector]
        public LevelManager levelScript;
        [HideInInspector]
        public GameObject player;

        /// <summary>
        /// Holds the running score and mirrors each change into two labels: the one passed in and
        /// the HUD label found by name.
        /// </summary>
        [System.Serializable]
        public class Score {
            public Text scoreText;
            public int score; //per level score
            public Text hudScoreText;

            public Score(Text gameObjText) {
                scoreText = gameObjText;
                score = 0;
                hudScoreText = GameObject.Find("HUDScoreText").GetComponent<Text>();
            }

            /// <summary>
            /// diff is added as given, and both labels get the same text. For example, 0 plus 2000
            /// shows "Score: 2000".
            /// </summary>
            public void updateScore(int diff) {
                score += diff;
                scoreText.text = "Score: " + score;
                hudScoreText.text = scoreText.text;
            }
        }

        //Prefabs
        public GameObject playerPrefab;
        public GameObject crossHair;
        public GameObject postProcessingPrefab;

        //Levels
        public GameObject level1;
        public GameObject level2;

        // Scene Loading
        public float levelStartDelay = 3.5f;
        public float fadeTime = 1.4f;

        CanvasGroup levelCanvas;
        Text levelText;
        GameObject levelImage;
        /// <summary>
        /// Set true in InitGame and cleared when FadeOutCanvas finishes.
        /// </summary>
        bool doingSetup;

        //Pausing the game
        public CanvasGroup pauseCanvas;
        public GameObject pauseImage;

        // Gameover
        [HideInInspector]
        public GameObject gameOverText, gameOverImage;
        /// <summary>
        /// Set by GameOver and read by FadeInCanvas to decide whether to destroy the active level.
        /// </summary>
        bool gameIsOver;

        //Score
        [HideInInspector]
        public Score playerScore;

        void Awake() {

            // The first GameManager to wake becomes the instance that Loader checks before
            // spawning another.
            if (instance == null) {
                instance = this;
            } else if (instance != this) {
                Destroy(this);
            }

            levelScript = GetComponent<LevelManager>();

            //Score setup
            playerScore = new Score(GameObject.Find("ScoreText").GetComponent<Text>());

            //setup levels
            levelCanvas = GameObject.Find("LevelImage").GetComponentInParent<CanvasGroup>();
            // The name lookup replaces any pauseCanvas value assigned in the inspector.
            pauseCanvas = GameObject.Find("PauseImage").GetComponentInParent<CanvasGroup>();
        }

        /// <summary>
        /// Unity calls this after each scene load, so every load, including a reload, reruns
        /// InitGame.
        /// </summary>
        void OnLevelWasLoaded(int index) {
            InitGame();
        }

        private void InitGame() {
            doingSetup = true;
            // GameObject.Find only returns active objects, so each object is found before it is
            // deactivated.
            gameOverImage = GameObject.Find("GameOverImage");
            gameOverText = GameObject.Find("GameOverText");
            gameOverImage.SetActive(false);

            pauseImage = GameObject.Find("PauseImage");
            pauseImage.SetActive(false);
            // Get level image and text
            levelCanvas.alpha = 1.0f;

            levelImage = GameObject.Find("LevelImage");
            levelText = GameObject.Find("LevelText").GetComponent<Text>();

            // set level text
            levelText.text = "Level " + level;

            levelImage.SetActive(true);

            // The fade-out is started early so that it finishes near levelStartDelay: with the
            // defaults it starts at 3.5 − 1.4 = 2.1 s.
            Invoke("HideLevelImage", levelStartDelay - fadeTime);
            Instantiate(crossHair); // draw crosshair
            levelScript.SetupScene(level);


            // Disable gameplay while "animation is playing"
            player.GetComponent<CharacterMovement>().controls.Disable();
        }

        /// <summary>
        /// Ramps the alpha from 0 to 1 over fadeTime seconds, one step per frame. With fadeTime 1.4
        /// and 0.02 s frames, that is about 70 frames.
        /// </summary>
        IEnumerator FadeInCanvas() {
            player.GetComponent<CharacterMovement>().controls.Disable();

            for ( float i=0; i <= fadeTime; i+= Time.deltaTime ) {
                levelCanvas.alpha = i / fadeTime;
                yield return null;
            }

            if (gameIsOver == true)
                levelScript.DestroyActiveLevel();
        }

        /// <summary>
        /// Input is re-enabled as the fade starts, not when it ends. The alpha steps down from 1,
        /// and the banner is then hidden because the loop stops before reaching 0.
        /// </summary>
        IEnumerator FadeOutCanvas() {
            player.GetComponent<CharacterMovement>().controls.Enable();

            for ( float i=fadeTime; i > 0; i-= Time.deltaTime ) {
                levelCanvas.alpha = i / fadeTime;
                yield return null;
            }

            levelImage.SetActive(false);
            doingSetup = false;
        }

        void HideLevelImage() {
            StartCoroutine("FadeOutCanvas");
        }

        /// <summary>
        /// Unlike InitGame, this waits the full levelStartDelay after completing the level before
        /// fading out.
        /// </summary>
        IEnumerator TransitionLevelImage() {
            for (float i=0; i <= fadeTime; i += Time.deltaTime) {
                levelCanvas.alpha = i / fadeTime;
                yield return null;
            }

            levelScript.CompleteLevel(level);
            Invoke("HideLevelImage", levelStartDelay);
        }

        public void CompleteLevel() {
            // The score uses the level just finished, before the increment, so finishing level 1
            // scores with 1.
            playerScore.updateScore(CompletedLevelScore(level));
            level++;

            levelText.text = "Level " + level;
            levelCanvas.alpha = 0.0f;
            levelImage.SetActive(true);

            // Only levels 1 and 2 fade to a next level. Reaching 3 builds that scene and ends the
            // game as won.
            if (level < 3) {
                StartCoroutine("TransitionLevelImage");
            } else {
                levelScript.SetupScene(level);
                GameOver(false);
            }
        }

        /// <summary>
        /// Gives the full level × 2000 under 50 s of levelTimer, then decays it by e^(-(t−50)/100),
        /// rounded to two places. For example, level 2 at 150 s gives a ratio of about 0.37 and a
        /// score of (int)(4000 × 0.37) = 1480.
        /// </summary>
        public int CompletedLevelScore(int level) {
            float time = levelScript.levelTimer;
            float ratio = 1.0f;
            if (time >= 50) {
                 ratio = Mathf.Exp(-(time - 50f)/100f);
                 ratio = Mathf.Round(ratio * 100f) / 100f;
            }

            Debug.Log("Level timer: " + time + ", ratio: " + ratio);

            return (int)(level * 2000 * ratio);
        }

        public void GameOver(bool gameLost) {
            gameIsOver = true;

            gameOverImage.SetActive(true);

            // gameLost picks "Game Over", and false picks "Game Completed".
            gameOverText.GetComponent<Text>().text = gameLost == true ? "Game Over" : "Game Completed";

            Cursor.visible = true;
            
            // The final score label copies the text of the score label, not the number.
            GameObject.Find("FinalScoreText").GetComponent<Text>().text = instance.playerScore.scoreText.text;

            StartCoroutine("FadeInCanvas");
        }

        void Update() {

        }
    }
}
