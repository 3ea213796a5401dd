using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

public class ManaTrail : MonoBehaviour {
    /*
     * Handles mana behaviour
     */

    public LayerMask relayLayerMask;

    [Header("Relays")]
    public List<GameObject> movePath;
    private GameObject startRelay;
    private int curNode;
    private Transform moveTarget;

    [Header("Proportys")]
    public float range = 2f;
    public float stopDistance = 0.1f;
    public float speed = 1f;
    public float offset = -0.2f;

    [Header("Tags")]
    public string relayTag = "Relay";
    public string startTag = "Mana";


    void Start () {
        startRelay = GameObject.FindGameObjectWithTag(startTag);

        BuildPath();
    }

    void Update ()
    {
        // Once close enough to the current node, advance. After the last node, the stream dies,
        // and that is also what clears manaActive.
        if (Vector3.Distance(movePath[this.curNode].transform.position, transform.position) <= stopDistance)
        {
            if (curNode + 1 < movePath.Count)
            {
                curNode++;
            }
            else
            {
                Die();
            }
        }

        Move();
    }
    #region Building the Path
    // this method builds the mana path (the path it will take).
    // it does this by checking for relays around it. if it finds one it will then move to it then check the 
    // next closest until theres no more relays in range
    public void BuildPath()
    {
        this.movePath = new List<GameObject>();
        curNode = 0;


        GameObject curPos = startRelay; // create a temp to store our current position (to be modified by the loop)
        movePath.Add(curPos);   // add our first position to the move path

        bool foundLast = false;
        while (!foundLast)
        {
            GameObject nextRelay = FindClosestRelay(curPos);

            // FindClosestRelay returns its input when nothing new is in range, which ends the
            // walk. Excluding relays already in the path keeps the loop from cycling.
            if(nextRelay == curPos)
            {
                foundLast = true; // we have reached the last relay that the mana stream will jump about
            }
            else
            {
                this.movePath.Add(nextRelay);
                curPos = nextRelay;
            }
        }
    }


    public GameObject FindClosestRelay(GameObject cur)
    {
        GameObject closest = cur;
        Collider[] closestRelays;
        float minDist = Mathf.Infinity;

        closestRelays = Physics.OverlapSphere(cur.transform.position, range);

        foreach (Collider col in closestRelays)
        {
            // if the relay is not within the path and it has a tag name of relay.
            // (we use a tag here because the command overlapshere returns colliders, and because the relay has one collider
            // we cant get use the layer mask.)
            if (!movePath.Contains(col.gameObject) && col.gameObject.tag == relayTag)
            {
                float newDist = Vector3.Distance(col.transform.position, cur.transform.position);

                // Strict less-than, so with equal distances the first collider returned wins.
                if (newDist < minDist)
                {
                    closest = col.gameObject;
                    minDist = newDist;
                }
            }
        }
        return closest;
    }

    #endregion

    /// <summary>
    /// Clears the flag before destroying, so enemies see the stream as gone on their next check.
    /// </summary>
    public void Die()
    {
        GameController.SINGLETON.manaActive = false;
        Destroy(this.gameObject);
    }

    // handles movement
    private void Move()
    {
        GameObject tar = movePath[this.curNode];
        Vector3 dir = tar.transform.position - this.transform.position;
        dir.Normalize();

        // The offset is added after normalizing, so the step is not unit length. For example, dir
        // (1,0,0) becomes (1,0,-0.2) before scaling by speed.
        Vector3 newDir = new Vector3(dir.x, dir.y, dir.z + this.offset);

        newDir = newDir * this.speed * Time.deltaTime;

        this.transform.Translate(newDir);
    }
}
