using System.Collections.Generic;
using GameUtils;
using UnityEngine;

/// <summary>
/// The dash's after-images: each is shown where the player stands, fades out over fadeTime and goes
/// back to the pool to be shown again.
/// </summary>
public class PlayerAfterImagePool : MonoBehaviour
{
    public GameObject afterImagePrefab;
    public float fadeTime = 0.2f;

    public static PlayerAfterImagePool Instance { get; private set; }

    readonly Queue<GameObject> available = new Queue<GameObject>();
    // Each image shown, with the time it was shown.
    readonly Dictionary<GameObject, float> shown = new Dictionary<GameObject, float>();

    void Awake()
    {
        Instance = this;
    }

    public GameObject GetFromPool()
    {
        GameObject image = available.Count > 0 ? available.Dequeue() : Instantiate(afterImagePrefab);
        image.transform.position = GameManager.instance.player.transform.position;
        image.SetActive(true);
        shown[image] = Time.time;
        return image;
    }

    void Update()
    {
        foreach (GameObject image in new List<GameObject>(shown.Keys))
        {
            float transparency = (Time.time - shown[image]) / fadeTime;
            image.GetComponent<SpriteRenderer>().material.SetFloat("_Transparency", transparency);
            if (transparency < 1)
                continue;
            shown.Remove(image);
            image.SetActive(false);
            available.Enqueue(image);
        }
    }
}
