/*
 * Flies an object along a fixed list of waypoint transforms, turning toward the current one and
 * moving toward it at a constant speed each frame. Entering a trigger tagged Waypoints advances
 * the index. After the last waypoint the index returns to zero, this component is disabled, which
 * halts movement, and the visited list is cleared a second later. The first contact with a
 * Player-tagged collider stops movement and makes the body kinematic.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Enemy(Plane/Heli) waypoints calculation.
/// </summary>
public class WayPoints : MonoBehaviour {

    public Transform[] wayPoints;

    private List<Transform> coverdWayPoints=new List<Transform>();

    public float speed;

    public float rotationSpeed;

    public int currentTargetIndex;

    public Transform currentTarget;

    Quaternion targetRotation;

    Rigidbody rb;

    private float steerInput;

    private bool callOnce=true;

    public bool move=true;

    // Use this for initialization
    void Start()
    {
        rb = GetComponent<Rigidbody>();

        currentTarget = wayPoints[currentTargetIndex];

    }

    // Update is called once per frame
    void Update()
    {
        if (!move)
        {
            return;
        }

        targetRotation = Quaternion.LookRotation(currentTarget.position - transform.position);

        // The Slerp fraction is rotationSpeed * speed * deltaTime, so raising speed also makes the
        // object turn faster.
        transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, rotationSpeed * speed * Time.deltaTime);

        transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, transform.eulerAngles.z);

        transform.position = Vector3.MoveTowards(transform.position, wayPoints[currentTargetIndex].position, speed * Time.deltaTime);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Waypoints"))
        {
            // Each waypoint collider counts only once until the list is cleared. Any
            // Waypoints-tagged trigger advances the index, not only the current target.
            if (!coverdWayPoints.Contains(other.transform))
            {
                coverdWayPoints.Add(other.transform);

                ChangeTarget();
            }
        }

        else if (other.CompareTag("Player") && callOnce)
        {
            callOnce = false;

            move = false;

            GetComponent<Rigidbody>().isKinematic = true;
        }

    }

    void ChangeTarget()
    {
        currentTargetIndex++;

        if (currentTargetIndex >= wayPoints.Length)
        {
            currentTargetIndex = 0;

            GetComponent<WayPoints>().enabled = false;

            Invoke("DelayInClearList", 1f);
        }

        currentTarget = wayPoints[currentTargetIndex];
    }

    void DelayInClearList()
    {
        coverdWayPoints.Clear();
    }
}
