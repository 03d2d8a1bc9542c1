using UnityEngine;

/// <summary>
/// The player's parry, on a child of the player. While parrying, parryTimer runs down from
/// parryDuration; at zero the parry ends as CharacterMovement.OnParryCancel ends it.
/// </summary>
public class Parry : MonoBehaviour
{
    public bool isParrying;
    public float parryDuration = 0.5f;
    public float parryTimer;
    public Renderer rend;

    CharacterMovement player;

    void Awake()
    {
        rend = GetComponent<Renderer>();
        player = GetComponentInParent<CharacterMovement>();
        parryTimer = parryDuration;
    }

    void FixedUpdate()
    {
        if (!isParrying)
            return;

        parryTimer -= Time.deltaTime;
        if (parryTimer > 0)
            return;

        player.isParrying = false;
        isParrying = false;
        parryTimer = parryDuration;
        rend.material.SetFloat("_AnimTimeEnd", Time.time + 0.2f);
    }
}
