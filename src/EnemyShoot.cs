/*
 * Fires a projectile at the player on a fixed interval by building and running a ShootCommand.
 */
using CommandPattern;
using UnityEngine;

public class EnemyShoot : MonoBehaviour
{
    public Transform playerTransform;
    public GameObject projectile;
    public float attackSpeed = 1f;

    private float attackTime;
    private float attackCountdown;

    private void Start()
    {
        // attackSpeed is shots per second, so a value of 2 gives 0.5 seconds between shots.
        attackTime = 1f / (attackSpeed);
    }

    private void FixedUpdate()
    {
        attackCountdown += Time.deltaTime;
        // With no player assigned, the countdown keeps growing, so a shot fires as soon as one
        // appears.
        if (attackCountdown >= attackTime && playerTransform != null)
        {
            Vector2 direction = (playerTransform.position - transform.position).normalized;
            Command shootCommand = new ShootCommand(transform, direction, 8f, projectile, gameObject.tag);
            shootCommand.Execute();
            attackCountdown = 0f;
        }

    }

    private void Update()
    {

    }
}
