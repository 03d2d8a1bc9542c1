/*
 * Holding E opens a 0.3 second parry, and each physics step counts it down and sets state to
 * Parrying or Vulnerable.
 */
using UnityEngine;

public class CharacterStateHandler : MonoBehaviour
{

    private bool isParrying = false;
    private float parryTimer = -1f;
    public CharacterState state;

    void Update()
    {
        if (Input.GetKey(KeyCode.E))
        {
            // This guard stops a held key from restarting the window, though a still-held E
            // reopens it once it lapses.
            if (!isParrying)
            {
                isParrying = true;
                parryTimer = .3f;
            }
        }
    }

    void FixedUpdate()
    {
        //Timer for how long Ceasefire parry lasts
        if (parryTimer >= 0f)
            parryTimer -= Time.fixedDeltaTime;
        else
            isParrying = false;

        if(isParrying)
            state = CharacterState.Parrying;
        else
            state = CharacterState.Vulnerable;

    }
}
