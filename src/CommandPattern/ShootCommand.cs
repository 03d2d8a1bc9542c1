/*
 * Spawns one projectile per Execute. It clones the prefab at the shooter's position and rotation,
 * gives the Projectile its direction and speed, nudges it along that direction, plays a sound and
 * records which unit fired it.
 */
namespace CommandPattern {
    using UnityEngine;

    public class ShootCommand: Command {
        private Transform charTransform;
        private Vector2 dir;
        private float speed;
        private GameObject projectilePrefab;
        private string firingUnitTag;

        public ShootCommand(Transform _charTransform, Vector2 _dir, float _speed,  GameObject _projectilePrefab, string _firingUnitTag) {
            charTransform = _charTransform;
            dir = _dir;
            speed = _speed;
            projectilePrefab = _projectilePrefab;
            firingUnitTag = _firingUnitTag;
        }

        public void Shoot() {
            GameObject newProjectile = Object.Instantiate(projectilePrefab);
            newProjectile.transform.position = charTransform.position;
            newProjectile.transform.rotation = charTransform.rotation;

            Projectile newProjectileProjectile = newProjectile.GetComponent<Projectile>();
            newProjectileProjectile.dir = dir;
            newProjectileProjectile.speed = speed;
            // The nudge is a tenth of dir on x and y. For example, dir (1, 0) shifts the spawn 0.1
            // units along x, and a longer dir shifts it further.
            newProjectile.transform.position += new Vector3(newProjectileProjectile.dir.x * 0.1f, newProjectileProjectile.dir.y * 0.1f, 0);

            AudioManager.instance.Play("bullet");
            // Both Projectile and ProjectileCollision are fetched with GetComponent, so the prefab
            // needs both or these assignments throw.
            newProjectile.GetComponent<ProjectileCollision>().firingUnitTag = firingUnitTag;
        }

        public override void Execute() {
            Shoot();
        }
    }
}
