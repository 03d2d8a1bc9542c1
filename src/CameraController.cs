/*
 * Makes the camera follow the player taken from GameManager, easing toward it with SmoothDamp in
 * each physics step while keeping its own depth, and spawns the post-processing prefab once at
 * start.
 */
using GameUtils;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public GameObject postProcesssing;
    public GameObject player;
    Vector3 velocity = Vector3.zero;
    float smoothTime = 0.05f;

    public void UpdatePlayerInstance()
    {
        // Call again when GameManager's player changes.
        player = GameManager.instance.player;
    }
    void Start()
    {
        UpdatePlayerInstance();
        postProcesssing = Instantiate(GameManager.instance.postProcessingPrefab);
    }

    void FixedUpdate()
    {
        if (player != null)
        {
            Vector3 vec = new Vector3(player.transform.position.x, player.transform.position.y, this.transform.position.z);
            transform.position = Vector3.SmoothDamp(transform.position, vec, ref velocity, smoothTime);
        }
    }

    void Update()
    {
    }
}
