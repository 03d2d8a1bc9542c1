/*
 * Creates the GameManager prefab if no instance exists yet, and offers button actions that reload
 * the current scene, load the menu scene or resume play.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GameUtils{
    public class Loader: MonoBehaviour
    {
        public GameObject gameManager;

        void Awake() {

            if (GameManager.instance == null) {
                Instantiate(gameManager);
            }

        }

        public void PlayAgain() {
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);   
        }

        public void BackToMainMenu() {
            // Resets the time scale so that the menu does not start frozen if time was stopped.
            Time.timeScale = 1;
            SceneManager.LoadScene(0); // load the menu
        }

        public void ResumeGame() {
            // Reuses the player's OnPause handler with a default context instead of a real input
            // event.
            GameManager.instance.player.GetComponent<CharacterMovement>().OnPause(new UnityEngine.InputSystem.InputAction.CallbackContext());
        }
    }
}
