/*
 * Runs a ranged enemy as a state machine stepped in FixedUpdate: it idles, patrols to a
 * neighbouring free grid cell, and when the player is within provokeRange and visible it stands
 * still and fires at attackSpeed shots per second. When sight is lost but the player is still in
 * range it requests paths every half second and follows them with forces until it sees the player
 * again. Shooting always hands back to Provoked, so while the player stays visible each step runs
 * Provoked and then Shooting.
 */
using GameUtils;
using Pathfinding;
using UnityEngine;

public class RangeAI : MonoBehaviour
{
    Rigidbody2D rb;
    public int test;
    bool pathInCreation;
    Path path;
    private int currentWaypoint = 0;
    Seeker seeker;

    private Vector2 target = Vector2.zero;
    private Vector2 targetDir = Vector2.zero;
    Transform targetTransform;
    public GameObject projectile;


    [SerializeField]
    AIState state = AIState.Patrolling;
    public float moveSpeed = 3;
    float nextWaypointThreshold = 0.5f;
    float patrolTimer = 2;

    public float provokeRange = 30;
    public float attackSpeed = 1;
    Transform playerTransform;
    float attackTime;
    float attackTimer;

    enum AIState
    {
        Dead,
        Idle,
        Patrolling,
        Provoked,
        Shooting,
        ChasingPlayer
    }

    void Start()
    {
        seeker = GetComponent<Seeker>();
        rb = gameObject.GetComponent<Rigidbody2D>();
        target = this.gameObject.transform.position;
        state = AIState.Idle;
        playerTransform = GameManager.instance.player.transform;
        // Seconds between shots; attackSpeed 1 gives one shot per second, and the first shot also
        // waits a full interval.
        attackTime = 1 / attackSpeed;
        attackTimer = attackTime;        
    }

    void FixedUpdate()
    {
        // Only an unset or destroyed player forces Idle here; an inactive one is still tracked.
        if (playerTransform == null)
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

            case AIState.Shooting:
                Shooting();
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

        // Both range and line of sight are needed to provoke, while the idle wait counts down
        // regardless.
        if (PlayerInRange() && PlayerInLineOfSight())
        {
            state = AIState.Provoked;
            Provoked();
            return;
        }

        if (patrolTimer >= 0)
        {
            return;
        }

        // Picks one adjacent cell on a random axis and direction, switching axis when both
        // neighbours on it are walls and reversing when the chosen neighbour is a wall.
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
        // Clear sight means shooting from a standstill, kinematic with zero velocity; without
        // sight it turns dynamic again to follow paths.
        if (PlayerInLineOfSight())
        {
            rb.isKinematic = true;
            rb.velocity = Vector2.zero;
            state = AIState.Shooting;
            Shooting();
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
        // Requests start only when no path exists and no repetition is scheduled; UpdatePath
        // cancels itself once the state leaves Provoked and ChasingPlayer.
        if (path == null && !pathInCreation)
        {
            pathInCreation = true;
            InvokeRepeating("UpdatePath", 0.0f, 0.5f);
        }
    }

    void Shooting()
    {
        // The countdown runs once per physics step while the player stays visible; at attackSpeed
        // 1 and a 0.02 s step that is one shot about every 50 steps.
        attackTimer -= Time.deltaTime;
        if (attackTimer <= 0 && playerTransform != null)
        {
            Vector2 dir = (playerTransform.position - this.gameObject.transform.position).normalized;
            new CommandPattern.ShootCommand(this.gameObject.transform, dir, 8, projectile, this.gameObject.tag).Execute();
            attackTimer = attackTime;
        }
        state = AIState.Provoked;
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

        // Regaining sight drops the path so a later loss of sight works from a fresh search.
        if (PlayerInLineOfSight())
        {
            path = null;
            state = AIState.Shooting;
            Shooting();
            return;
        }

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

        // Force scales with moveSpeed; a waypoint counts as reached inside 0.5 units, after which
        // the next one is targeted.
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
        // Cleared so Provoked may schedule again; a valid path switches to ChasingPlayer and
        // restarts at its first waypoint.
        pathInCreation = false;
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
        // shooting.
        if (state != AIState.ChasingPlayer && state != AIState.Provoked)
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
