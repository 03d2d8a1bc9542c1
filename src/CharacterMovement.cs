/*
 * Drives the player from Input System callbacks: callbacks only update flags, the pointer position
 * or timers, and FixedUpdate turns that state into a move command, plus a shoot command when
 * firing is allowed, pushing them on a stack and running them at once. Dash, attack and parry
 * share timers between the callbacks and the physics step. Start fades the sprite in through the
 * shader's _Transparency value.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using CommandPattern;
using GameUtils;
using UnityEngine.SceneManagement;

public class CharacterMovement : MonoBehaviour, Controls.IPlayerActions
{
    public float movementSpeed = 1f;

    public float dashSpeed = 15;

    public float dashCooldown = 0.3f;
    public float dashDuration = 0.05f;

    public float attackSpeed = 2f;
    public GameObject projectilePrefab;
    float attackTime;
    float attackCountdown;

    /// <summary>
    /// Counts up from 0 after a dash; it both times the burst while at most dashDuration and allows
    /// the next dash once it reaches dashCooldown.
    /// </summary>
    float dashCooldownTimer;
    bool doDash;
    bool mouseDown;
    Vector2 mousePos;
    bool paused;
    [HideInInspector]
    public bool isParrying;

    /// <summary>
    /// Filled and emptied within each FixedUpdate, so no command outlives the step that created it.
    /// </summary>
    Stack<Command> commandStack = new Stack<Command>();


    public float distanceBetweenImages;
    Vector2 lastImagePos;

    /// <summary>
    /// Bit flags so several keys can be held together; FixedUpdate adds one unit vector per set
    /// flag, so Left plus Right cancels to zero.
    /// </summary>
    [Flags]
    public enum MoveDirection
    {
        None = 0,
        Left = 1 << 0,
        Right = 1 << 1,
        Up = 1 << 2,
        Down = 1 << 3
    }

    public Controls controls;

    Animator anim;

    Material material;
    Rigidbody2D playerRB;
    Transform playerTransform;
    MoveDirection moveDir;

    void Start()
    {
        playerRB = GetComponent<Rigidbody2D>();
        playerTransform = this.transform;
        attackTime = 1 / attackSpeed;
        moveDir = MoveDirection.None;
        material = GetComponent<SpriteRenderer>().material;
        material.SetFloat("_Transparency", 1);
        anim = GetComponent<Animator>();
        StartCoroutine(Dissolve(true));
    }

    public void IncreaseAttackSpeed(float speed)
    {
        attackSpeed += speed;
        // Example: attackSpeed 2 raised by 0.5 gives 2.5 shots per second, so 0.4 s between shots.
        attackTime = 1 / attackSpeed;
    }

    void Awake()
    {
        // Built in Awake because OnEnable, which runs right after it, enables the player map.
        controls = new Controls();
        controls.Player.SetCallbacks(this);
    }

    void OnEnable()
    {
        controls.Player.Enable();
    }

    void OnDisable()
    {
        controls.Player.Disable();
    }

    void FixedUpdate()
    {
        if (dashCooldownTimer < dashCooldown)
        {
            dashCooldownTimer += Time.deltaTime;
        }

        float moveDist = movementSpeed;
        Vector2 moveDirVector = new Vector2(0.0f, 0.0f);
        if ((moveDir & MoveDirection.Up) == MoveDirection.Up)
        {
            moveDirVector += new Vector2(0.0f, 1.0f);
        }
        if ((moveDir & MoveDirection.Down) == MoveDirection.Down)
        {
            moveDirVector += new Vector2(0.0f, -1.0f);
        }
        if ((moveDir & MoveDirection.Left) == MoveDirection.Left)
        {
            moveDirVector += new Vector2(-1.0f, 0.0f);
        }
        if ((moveDir & MoveDirection.Right) == MoveDirection.Right)
        {
            moveDirVector += new Vector2(1.0f, 0.0f);
        }


        //Dash
        if (dashCooldownTimer <= dashDuration)
        {
            moveDist += dashSpeed;
            // Spawns a pooled after-image each time the player has moved more than
            // distanceBetweenImages since the last one.
            if (Vector2.Distance(playerTransform.position, lastImagePos) > distanceBetweenImages)
            {
                PlayerAfterImagePool.Instance.GetFromPool();
                lastImagePos = playerTransform.position;
            }
            doDash = false;
        }



        //attack
        attackCountdown += Time.deltaTime;
        // Shots need the fire toggle on, a full attackTime since the last shot, and no active
        // parry.
        if (mouseDown && attackCountdown >= attackTime && !isParrying)
        {
            Vector2 dir = ((mousePos - (Vector2)playerTransform.position).normalized);
            commandStack.Push(new ShootCommand(playerTransform, dir, 15, projectilePrefab, this.gameObject.tag));
            attackCountdown = 0;
        }

        commandStack.Push(new CharacterMoveComand(playerRB, playerTransform, moveDirVector.normalized * moveDist * Time.deltaTime));

        // The stack is last-in first-out, so the move pushed last runs before any shoot command
        // pushed earlier in the step.
        while (commandStack.Count != 0)
        {
            commandStack.Pop().Execute();
        }
    }

    void Update()
    {
    }

    IEnumerator Dissolve(bool dissolveIn = true)
    {
        // Changes by one unit per second, so a full fade between 0 and 1 takes about one second.
        float transparency = material.GetFloat("_Transparency");
        float speed = 1;
        if (dissolveIn)
        {
            while (transparency > 0)
            {
                transparency -= Time.deltaTime * speed;
                material.SetFloat("_Transparency", transparency);
                yield return null;
            }
        }
        else
        {
            while (transparency < 1)
            {
                transparency += Time.deltaTime * speed;
                material.SetFloat("_Transparency", transparency);
                yield return null;
            }
        }
    }



    /// <summary>
    /// Each performed event flips the flag and the matching animator bool, so they track a held key
    /// only if the action reports performed on both press and release.
    /// </summary>
    public void OnMoveUp(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            moveDir ^= MoveDirection.Up;
            if (anim != null)
                anim.SetBool("WalkUp", !anim.GetBool("WalkUp"));
                
        }
    }

    public void OnMoveDown(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            moveDir ^= MoveDirection.Down;
            if (anim != null)
                anim.SetBool("WalkDown", !anim.GetBool("WalkDown"));
                
        }
    }

    public void OnMoveLeft(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            moveDir ^= MoveDirection.Left;
            if (anim != null)
                anim.SetBool("WalkLeft", !anim.GetBool("WalkLeft"));
                
        }
    }

    public void OnMoveRight(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            moveDir ^= MoveDirection.Right;
            if (anim != null)
                anim.SetBool("WalkRight", !anim.GetBool("WalkRight"));
        }
    }

    public void OnDash(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            // A dash starts only once the timer has reached dashCooldown; starting one resets it
            // and spawns the first after-image at once.
            if (dashCooldownTimer >= dashCooldown)
            {
                dashCooldownTimer = 0;
                doDash = true;
                PlayerAfterImagePool.Instance.GetFromPool();
                lastImagePos = playerTransform.position;
            }
            else
                Debug.Log("Dash not done");
        }
    }

    public void OnFire(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            // Toggled like the movement flags, so FixedUpdate keeps firing until the next
            // performed event.
            mouseDown = !mouseDown;
        }
    }

    public void OnMovePointer(InputAction.CallbackContext context)
    {
        if (context.performed)
            mousePos = Camera.main.ScreenToWorldPoint(context.ReadValue<Vector2>());
    }

    public void OnRestart(InputAction.CallbackContext context)
    {
        if (context.performed)
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void OnParry(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            // The Parry child mirrors the player flag so both scripts see the parry state.
            Parry p = this.gameObject.GetComponentInChildren<Parry>();
            isParrying = true;
            p.isParrying = true;
        }
    }

    /// <summary>
    /// Pausing sets Time.timeScale to 0, which also stops FixedUpdate, and shows the pause overlay
    /// and cursor; pausing again undoes all three.
    /// </summary>
    public void OnPause(InputAction.CallbackContext context)
    {
        paused = !paused;
        Time.timeScale = (paused) ? 0f : 1f;
        GameManager.instance.pauseCanvas.alpha = paused == true ? 1f : 0f;
        GameManager.instance.pauseImage.SetActive(paused);
        Cursor.visible = paused;
    }

    public void OnParryCancel(InputAction.CallbackContext context)
    {
        // Ending a parry clears both flags, refills the Parry timer and tells the shader its
        // animation ends 0.2 s from now.
        if (context.performed && isParrying)
        {
            isParrying = false;
            Parry p = this.gameObject.GetComponentInChildren<Parry>();
            p.isParrying = false;
            p.parryTimer = p.parryDuration;
            p.rend.material.SetFloat("_AnimTimeEnd", Time.time + 0.2f);
        }
    }
}
