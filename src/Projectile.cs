using UnityEngine;

/// <summary>
/// Flies along dir at speed units per second.
/// </summary>
public class Projectile : MonoBehaviour
{
    public Vector2 dir;
    public float speed;

    void FixedUpdate()
    {
        transform.position += (Vector3)(dir * speed * Time.deltaTime);
    }
}
