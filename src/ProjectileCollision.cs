using UnityEngine;

/// <summary>
/// What a projectile does on touching something: its own side is ignored and walls stop it; a
/// character of the other side either parries it, sending it back as its own, or, when vulnerable,
/// takes its damage.
/// </summary>
public class ProjectileCollision : MonoBehaviour
{
    public string firingUnitTag;
    public float damage = 40;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag(firingUnitTag))
            return;

        GameCharacter character = other.GetComponent<GameCharacter>();
        if (character == null)
        {
            if (other.gameObject.layer == LayerMask.NameToLayer("Obstructed"))
                Destroy(gameObject);
            return;
        }

        CharacterMovement movement = other.GetComponent<CharacterMovement>();
        CharacterStateHandler stateHandler = other.GetComponent<CharacterStateHandler>();
        CharacterState state = stateHandler != null ? stateHandler.state : CharacterState.Vulnerable;
        if ((movement != null && movement.isParrying) || state == CharacterState.Parrying)
        {
            Projectile projectile = GetComponent<Projectile>();
            projectile.dir = -projectile.dir;
            firingUnitTag = other.tag;
            return;
        }

        if (state == CharacterState.Vulnerable)
        {
            character.health -= damage;
            if (other.CompareTag("Player"))
                GameObject.Find("Health").GetComponent<HealthUI>().UpdateHearts(character.health);
        }
        Destroy(gameObject);
    }
}
