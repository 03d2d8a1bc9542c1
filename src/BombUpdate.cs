/*
 * Runs a bomb's fuse: SetTargetTransform stores the victim and starts a coroutine that pulses the
 * shader for explosionTime seconds, then plays the explosion sound, damages the target if it is
 * close enough, and destroys the bomb.
 */
using System.Collections;
using UnityEngine;

public class BombUpdate : MonoBehaviour
{
    Transform targetTransform;
    public float explosionRadius = 1;
    public float explosionTime = 2;
    Renderer rend;

    public void SetTargetTransform(Transform t)
    {
        targetTransform = t;
        // Fetched here too because this is called straight after Instantiate, before Start, and
        // the coroutine's first step already uses rend.
        rend = gameObject.GetComponent<Renderer>();
        StartCoroutine(Explode());
    }

    void Start()
    {
        rend = gameObject.GetComponent<Renderer>();
    }

    void TriggerExplosion()
    {
        if (targetTransform != null)
        {
            AudioManager.instance.Play("Explosion");
            if (((Vector2)(targetTransform.position - this.gameObject.transform.position)).magnitude <= 1.8f)
                targetTransform.gameObject.GetComponent<GameCharacter>().health -= 2000;
        }
        Destroy(this.gameObject);
    }

    IEnumerator Explode()
    {
        for (float t = 0; t <= explosionTime; t += 0.05f)
        {
            if(t >= 1f)
                rend.material.SetFloat("_Pulse", 1f);
            else
                rend.material.SetFloat("_Pulse", t);
            yield return new WaitForSeconds(0.05f);
        }
        rend.material.SetFloat("_Pulse", 0f);
        TriggerExplosion();
    }
}
