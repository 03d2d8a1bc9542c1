/*
 * Holds a character's health, shows the starting value on the heart display, and checks for death
 * every physics step: the player is deactivated and ends the game, and any other character is
 * destroyed.
 */
using GameUtils;
using UnityEngine;

public class GameCharacter : MonoBehaviour
{
    public float health = 120.0f;
    public float defence = 1.0f;

    private GameObject projectile;


    // Start is called before the first frame update
    void Start()
    {
        GameObject.Find("Health").GetComponent<HealthUI>().UpdateHearts(health);
    }

    private void OnDestroy()
    {

    }


    void FixedUpdate()
    {
        if (health <= 0) {
            FindObjectOfType<AudioManager>().Play("PlayerDeath");
            if (gameObject.CompareTag("Player"))
            {
                // Deactivating stops FixedUpdate from running, so for the player this death branch
                // runs only once.
                gameObject.SetActive(false);
    
                GameManager.instance.GameOver(true);
            }
            else {
                Destroy(gameObject);
            }
        }
    }
    private void Update()
    {
    }

    void OnTriggerEnter2D(Collider2D other)
    {
    }

}
