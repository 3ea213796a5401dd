/*
 * Moves an enemy sprite back and forth between two end points and chases the mana stream once it
 * comes within range. Each Update runs HandleState, which may retarget, then CheckDestination,
 * which swaps patrol points or refreshes the chase target on arrival, then Move, which steps
 * toward currTargetPoint at currSpeed. While GameController.SINGLETON.manaActive is true, an idle
 * enemy looks for the object tagged "ManaStream" and turns aggressive if it lies within
 * manaDetRange. When the stream stops, an aggressive enemy either walks to the goal that ends the
 * stream's path or returns to patrolling. ReachedGoal and ResetSpeed let other code freeze and
 * resume movement.
 */
using System.Collections.Generic;
using UnityEngine;

public enum EnemyState
{
    Idle = 0,
    Aggro = 1,
    Stunned = 2,
}

public class Enemy : MonoBehaviour
{
    [SerializeField] private bool isDebugEnemy;
    private string debugScriptNameEnemy = "Enemy";

    [SerializeField] private Transform endPointOne;
    [SerializeField] private Transform endPointTwo;
    [SerializeField] private Transform[] goals;

    /// <summary>
    /// Distance within which a target counts as reached, used both for the patrol turnaround and
    /// for chasing.
    /// </summary>
    [SerializeField] private float destDist = 1f;
    [SerializeField] private float speed = 1f;
    /// <summary>
    /// Radius around the enemy within which the stream head triggers aggro.
    /// </summary>
    [SerializeField] private float manaDetRange = 3f;

    public GameObject agroSound;
    private EnemyState state;
    private Transform manaHead;
    private Vector3 currTargetPoint = Vector3.zero;
    private Vector3 goalPos = Vector3.zero;
    /// <summary>
    /// True when the stream's last path node is one of goals; HandleState then sends the enemy to
    /// goalPos after the stream ends.
    /// </summary>
    private bool looseCond;
    private float currSpeed;

    private Animator animator;
    private SpriteRenderer spriteRenderer;

    public EnemyState State
    {
        get { return this.state; }
        set
        {
            // Assigning the current state again does nothing, so StartIdle runs only on a real
            // transition into Idle and re-picks the nearer end point.
            if (value != this.state)
            {
                switch (value)
                {
                    case EnemyState.Idle:
                        PrintDebugMsg("Now idling...");
                        this.StartIdle();
                        break;

                    case EnemyState.Aggro:
                        PrintDebugMsg("Now aggroing...");
                        break;
                }
                // Written after the switch, so StartIdle runs while state still holds the old
                // value.
                this.state = value;
            }
        }
    }

    /**** MAIN FUNKTIONS ****/
    private void Awake()
    {
        PrintDebugMsg("Debugging enabled.");
    }

    private void Start()
    {
        this.animator = GetComponent<Animator>();
        this.spriteRenderer = GetComponent<SpriteRenderer>();

        this.currSpeed = this.speed;
        // Needs animator assigned first, because StartIdle writes the isAggro parameter.
        this.StartIdle();
    }

    private void Update()
    {
        this.HandleState();
    }


    /**** Help Functions ****/
    public void ReachedGoal()
    {
        this.currSpeed = 0;
    }

    public void ResetSpeed()
    {
        this.currSpeed = this.speed;
    }

    private void StartIdle()
    {
        float distOne = Vector3.Distance(this.transform.position, this.endPointOne.position);
        float distTwo = Vector3.Distance(this.transform.position, this.endPointTwo.position);

        // Ties go to end point one.
        if (distOne <= distTwo)
        {
            PrintDebugMsg("Choosing end point one...");
            this.currTargetPoint = this.endPointOne.position;
        }
        else
        {
            PrintDebugMsg("Choosing end point two...");
            this.currTargetPoint = this.endPointTwo.position;
        }

        this.animator.SetBool("isAggro", false);
    }

    private void StartAggro()
    {
        // Example: with manaDetRange 3, a stream head 2.5 units away switches to Aggro and spawns
        // agroSound once per transition, since an Aggro enemy no longer calls LookForMana; at 3.5
        // units the enemy stays Idle.
        if (Vector3.Distance(this.transform.position, manaHead.position) <= manaDetRange)
        {
            PrintDebugMsg("Mana head sensed!");
            this.currTargetPoint = this.manaHead.position;
            this.State = EnemyState.Aggro;
            this.animator.SetBool("isAggro", true);
            Instantiate(agroSound);

        }
        else
        {
            this.State = EnemyState.Idle;
            this.animator.SetBool("isAggro", false);
        }
    }

    private void LookForMana()
    {
        if(this.manaHead == null)
        {
            // Cached after the first lookup; Unity's null comparison treats a destroyed stream as
            // null, so a later stream is searched for again.
            this.manaHead = GameObject.FindGameObjectWithTag("ManaStream").transform;
        }

        if (this.manaHead != null)
        {
            PrintDebugMsg("Mana head found.");
            this.StartAggro();

            // The stream's precomputed path from ManaTrail.BuildPath; only its last node matters
            // here.
            List<GameObject> manaPath = this.manaHead.GetComponent<ManaTrail>().movePath;
            // Reset on each search so a goal matched for an earlier stream does not carry over.
            this.looseCond = false;
            if(manaPath.Count > 0)
            {
                foreach (Transform goal in goals)
                {
                    // Example: a path [source, relayA, goalB] with goalB in goals gives goalPos =
                    // goalB's position and looseCond true.
                    if (manaPath[manaPath.Count - 1] == goal.gameObject) // Wenn das letzte ziel gleich einem Goal ist ...
                    {
                        PrintDebugMsg("Loose condition active.");
                        this.goalPos = goal.position;
                        this.looseCond = true;
                        break;
                    }
                }
            }  
        }
    }

    private void Move()
    {
        // Unit vector from the enemy toward the target, so currSpeed is in units per second
        // whatever the distance.
        Vector3 dir = - (this.transform.position - this.currTargetPoint).normalized;
        // flipX is set only when moving toward positive x.
        if (dir.x > 0)
        {
            this.spriteRenderer.flipX = true;

        }
        else if (dir.x <= 0)
        {
            this.spriteRenderer.flipX = false;
        }
        if (isDebugEnemy) { Debug.DrawRay(this.transform.position, dir, Color.blue); }
        // Translate defaults to local space, so dir is applied along the enemy's own axes.
        this.transform.Translate(dir * this.currSpeed * Time.deltaTime);
    }

    private void CheckDestination()
    {
        if (this.isDebugEnemy) { Debug.DrawLine(this.endPointOne.position, this.endPointTwo.position, Color.green); }
        if (Vector3.Distance(this.transform.position, this.currTargetPoint) <= this.destDist)
        {
            PrintDebugMsg("Reached destination.");
            switch (this.state)
            {
                case EnemyState.Idle:
                    // Exact equality works because currTargetPoint was copied from these
                    // positions; any other target is kept unchanged.
                    if (this.currTargetPoint == endPointOne.position)
                    {
                        this.currTargetPoint = this.endPointTwo.position;
                    }
                    else if (this.currTargetPoint == endPointTwo.position)
                    {
                        this.currTargetPoint = this.endPointOne.position;
                    }
                    break;

                case EnemyState.Aggro:
                    // On reaching the stream head while mana is active, the target becomes the
                    // head's current position; otherwise the target stays, so the enemy holds at
                    // goalPos.
                    if(GameController.SINGLETON.manaActive == true)
                    {
                        this.currTargetPoint = manaHead.position;
                    }
                    break;
            }
        }
        this.Move();
    }

    private void HandleState()
    {
        switch (this.state)
        {
            case EnemyState.Idle:
                if (GameController.SINGLETON.manaActive == true)
                {
                    this.LookForMana();
                }
                break;

            case EnemyState.Aggro:
                // While farther than destDist from the target, the enemy follows the stream head
                // each frame. Once the stream stops, it heads to goalPos if looseCond is set and
                // otherwise drops back to Idle.
                if (GameController.SINGLETON.manaActive == true && Vector3.Distance(this.transform.position, this.currTargetPoint) > this.destDist)
                {
                    this.currTargetPoint = this.manaHead.position;
                }
                else if(GameController.SINGLETON.manaActive == false)
                {
                    if (this.looseCond)
                    {
                        PrintDebugMsg("Going to goal...");
                        this.currTargetPoint = this.goalPos;
                    }
                    else
                    {
                        this.State = EnemyState.Idle;
                    }
                }
                break;
        }
        // Runs every frame in any state, so the enemy keeps moving even while Idle with no mana.
        this.CheckDestination();
    }

    /**** DEBUG FUNCTIONS ****/
    public virtual void PrintDebugMsg(string msg)
    {
        if (this.isDebugEnemy)
        {
            Debug.Log((GetType().Name != debugScriptNameEnemy ? this.GetType().Name + "->" : string.Empty) + debugScriptNameEnemy + "(" + gameObject.name + "): " + msg);
        }
    }

    public virtual void PrintWarningDebugMsg(string msg)
    {
        Debug.LogWarning((GetType().Name != debugScriptNameEnemy ? this.GetType().Name + "->" : string.Empty) + debugScriptNameEnemy + "(" + gameObject.name + "): " + msg);
    }

    public virtual void PrintErrorDebugMsg(string msg)
    {
        Debug.LogError((GetType().Name != debugScriptNameEnemy ? this.GetType().Name + "->" : string.Empty) + debugScriptNameEnemy + "(" + gameObject.name + "): " + msg);
    }
}
