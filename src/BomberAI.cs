/*
 * Runs a bomber enemy as a state machine stepped in FixedUpdate: it idles, patrols to a
 * neighbouring free grid cell, and once it sees the player requests paths every half second and
 * chases with forces. Within its random explodeRange it freezes, plants a bomb aimed at the player
 * and waits out the fuse before hunting again. Several handlers pass control within one step by
 * calling the next handler directly, and a finished path search switches the state to
 * ChasingPlayer from the pathfinding callback.
 */
using GameUtils;
using Pathfinding;
using System.Collections;
using UnityEngine;

public class BomberAI : MonoBehaviour
{
    Rigidbody2D rb;
    public int test;
    /// <summary>
    /// True while an UpdatePath repetition is scheduled or a search is pending; it stops Provoked
    /// from scheduling a second repetition.
    /// </summary>
    bool pathInCreation;
    Path path;
    private int currentWaypoint = 0;
    Seeker seeker;

    private Vector2 target = Vector2.zero;
    private Vector2 targetDir = Vector2.zero;
    Transform targetTransform;
    public GameObject bomb;


    [SerializeField]
    AIState state = AIState.Patrolling;
    public float moveSpeed = 3;
    float nextWaypointThreshold = 0.5f;
    float patrolTimer = 2;

    public float provokeRange = 4;
    public float attackSpeed = 1;
    Transform playerTransform;
    float attackTime;
    float attackTimer;
    public float explodeRange = 1.2f;
    bool exploded;
    float explodeTimer;

    enum AIState
    {
        Dead,
        Idle,
        Patrolling,
        Provoked,
        Explode,
        ChasingPlayer
    }

    void Start()
    {
        seeker = GetComponent<Seeker>();
        rb = gameObject.GetComponent<Rigidbody2D>();
        target = this.gameObject.transform.position;
        state = AIState.Idle;
        playerTransform = GameManager.instance.player.transform;
        attackTime = 1 / attackSpeed;
        attackTimer = attackTime;
        // Randomized per enemy: blast trigger distance in 1.1–1.8 and chase force in 600–1000,
        // overriding the inspector values.
        explodeRange = Random.Range(1.1f, 1.8f);
        moveSpeed = Random.Range(600f, 1000f);
    }

    void FixedUpdate()
    {
        // Without an active player every state falls back to Idle and nothing else runs this step.
        if (playerTransform == null || !playerTransform.gameObject.activeSelf)
        {
            state = AIState.Idle;
            return;
        }        

        switch (state)
        {
            default:
                break;
            case AIState.Idle:
                Idle();
                break;

            case AIState.Patrolling:
                Patrolling();
                break;

            case AIState.Provoked:
                Provoked();
                break;

            case AIState.Explode:
                Explode();
                break;

            case AIState.ChasingPlayer:
                ChasingPlayer();
                break;

            case AIState.Dead:
                break;
        }
    }

    void Idle()
    {
        patrolTimer -= Time.fixedDeltaTime;

        // Only line of sight is checked here, not provokeRange, so a distant visible player still
        // provokes; Provoked then sends it back to Idle with a fresh timer if the player is out of
        // range.
        if (PlayerInLineOfSight())
        {
            state = AIState.Provoked;
            Provoked();
            return;
        }

        if (patrolTimer >= 0)
        {
            return;
        }

        // Chooses one adjacent cell: a random axis and direction, forced onto the open axis when
        // both neighbours on the other axis are walls, and reversed when the chosen neighbour is a
        // wall.
        GridState[,] maze = GridGenerator.GetGrid();
        Vector2Int gridPos = GridGenerator.WorldToGrid(this.gameObject.transform.position);
        bool patrolInX = Random.Range(0, 2) == 0;
        var offsetDir = (Random.Range(0, 2) == 0) == true ? -1 : 1;

        if (maze[gridPos.x + 1, gridPos.y] == GridState.OBSTRUCTED && maze[gridPos.x - 1, gridPos.y] == GridState.OBSTRUCTED)
            patrolInX = false;
        else if (maze[gridPos.x, gridPos.y + 1] == GridState.OBSTRUCTED && maze[gridPos.x, gridPos.y - 1] == GridState.OBSTRUCTED)
            patrolInX = true;


        if (patrolInX)
        {
            if (maze[gridPos.x + offsetDir, gridPos.y] == GridState.OBSTRUCTED) { offsetDir = -offsetDir; }
            target = GridGenerator.GridToWorld(gridPos.x + offsetDir, gridPos.y);
        }
        else
        {
            if (maze[gridPos.x, gridPos.y + offsetDir] == GridState.OBSTRUCTED) { offsetDir = -offsetDir; }
            target = GridGenerator.GridToWorld(gridPos.x, gridPos.y + offsetDir);
        }

        targetDir = (target - (Vector2)this.gameObject.transform.position).normalized;
        state = AIState.Patrolling;
    }

    void Patrolling()
    {
        if (PlayerInRange() && PlayerInLineOfSight())
        {
            state = AIState.Provoked;
            Provoked();
            return;
        }

        // Arrival uses a 0.05 tolerance; reaching the cell restarts the idle wait at 3–9 s.
        if (Vector2.Distance(this.gameObject.transform.position, target) <= 0.05f)
        {
            ResetPatrolTimer();
            state = AIState.Idle;
            return;
        }

        // Patrol steps move a fixed 3 units per second through the move command rather than with
        // forces.
        CommandPattern.Command cmd = new CommandPattern.CharacterMoveComand(rb, this.gameObject.transform, targetDir * 3 * Time.fixedDeltaTime);
        cmd.Execute();
    }

    void Provoked()
    {
        if(DistanceToPlayer() <= explodeRange)
        {
            // Kinematic with zero velocity pins the bomber in place so it cannot be pushed while
            // the bomb ticks.
            rb.isKinematic = true;
            rb.velocity = Vector2.zero;
            state = AIState.Explode;
            return;
        }
        rb.isKinematic = false;

        if (!PlayerInRange())
        {
            path = null;
            ResetPatrolTimer();
            state = AIState.Idle;
            return;
        }
        // Paths are re-requested every 0.5 s from now on; UpdatePath stops the repetition itself
        // once the state leaves Provoked and ChasingPlayer.
        if (path == null && !pathInCreation)
        {
            pathInCreation = true;
            InvokeRepeating("UpdatePath", 0.0f, 0.5f);
        }
    }

    void Explode()
    {
        // Guards against planting a second bomb while the state stays Explode across steps.
        if (exploded)
            return;

        GameObject bombGO = Instantiate(bomb, this.gameObject.transform.position, Quaternion.identity);
        // Parenting makes the bomb ride with the bomber; the bomb's own coroutine decides when it
        // goes off.
        bombGO.transform.parent = this.gameObject.transform;
        var bombScript = bombGO.GetComponent<BombUpdate>();
        bombScript.SetTargetTransform(playerTransform);
        explodeTimer = bombScript.explosionTime;
        exploded = true;
        StartCoroutine(ExplodeTimer());
    }

    IEnumerator ExplodeTimer()
    {
        // Waits in 0.1 s steps until the counter passes the copied fuse, so about 2 s for a 2 s
        // fuse, then unfreezes and returns to Provoked with no path.
        for(float t = 0; t <= explodeTimer; t+= 0.1f)
        {
            yield return new WaitForSeconds(0.1f);
        }
        exploded = false;
        state = AIState.Provoked;
        path = null;
        rb.isKinematic = false;
    }

    void ChasingPlayer()
    {

        if (!PlayerInRange())
        {
            path = null;
            ResetPatrolTimer();
            state = AIState.Idle;
            return;
        }

        if (DistanceToPlayer() <= explodeRange)
        {
            rb.isKinematic = true;
            rb.velocity = Vector2.zero;
            state = AIState.Explode;
            return;
        }
        rb.isKinematic = false;

        // A null path with a pending search means wait; otherwise Provoked schedules a new search.
        if (path == null)
        {
            if (pathInCreation)
                return;
            state = AIState.Provoked;
            return;
        }

        if (currentWaypoint >= path.vectorPath.Count)
        {
            // Path has been traversed
            state = AIState.Provoked;
            return;
        }

        // Force scales with the randomized moveSpeed; a waypoint counts as reached inside 0.5
        // units, after which the next one is targeted.
        Vector2 force = ((Vector2)path.vectorPath[currentWaypoint] - rb.position).normalized * moveSpeed * Time.deltaTime;
        rb.AddForce(force);
        // Check if we are close enough to the next waypoint
        // If we are, proceed to follow the next waypoint
        if (Vector2.Distance(rb.position, path.vectorPath[currentWaypoint]) < nextWaypointThreshold)
        {
            currentWaypoint++;
        }
    }

    void ResetPatrolTimer()
    {
        patrolTimer = Random.Range(3f, 9f);
    }

    float DistanceToPlayer()
    {
        return ((Vector2)this.gameObject.transform.position - (Vector2)playerTransform.position).magnitude;
    }


    bool PlayerInRange()
    {
        return ((Vector2)this.gameObject.transform.position - (Vector2)playerTransform.position).magnitude <= provokeRange;
    }

    bool PlayerInLineOfSight()
    {
        Vector2 current = this.gameObject.transform.position;
        Vector2 dir = ((Vector2)playerTransform.position - current).normalized;
        float dist = (current - (Vector2)playerTransform.position).magnitude;

        // Casts only against the Obstructed layer, so the player counts as visible exactly when no
        // such collider lies between the two positions.
        RaycastHit2D hit = Physics2D.Raycast(current, dir, dist, LayerMask.GetMask("Obstructed"));
        if (hit.collider == null)
            return true;
        return false;
    }

    void OnPathComplete(Path p)
    {
        // Cleared first so a later Provoked may schedule again even if this result is dropped.
        pathInCreation = false;
        // A path that arrives once the bomb is planted is dropped, so the enemy stays put.
        if (state == AIState.Explode)
            return;
        if (!p.error)
        {
            path = p;
            currentWaypoint = 0;
            state = AIState.ChasingPlayer;
        }
        else
        {
            Debug.Log("Error on path completion: " + p.error);
        }
    }

    void UpdatePath()
    {
        // Running from InvokeRepeating, this cancels itself once the enemy is idle, patrolling or
        // exploding.
        if(state != AIState.ChasingPlayer && state != AIState.Provoked)
        {
            CancelInvoke("UpdatePath");
            pathInCreation = false;
            return;
        }
        if (seeker.IsDone() && playerTransform != null)
        {
            seeker.StartPath(rb.position, playerTransform.position, OnPathComplete);
        }
    }
}
