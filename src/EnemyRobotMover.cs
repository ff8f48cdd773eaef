/*
 * Picks random idle animations for a robot by easing the Animator's Idle float toward a random
 * whole number, and lets other code switch off the robot's navigation agent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Enemy Robot mover script.
/// </summary>
public class EnemyRobotMover : MonoBehaviour {

    public Animator animator;

    public int maxIdleAnim;

    int random;

    // Use this for initialization
    void Awake () {

        animator = GetComponent<Animator>();
    }

    // Use this for initialization
    void Start () {

        StartCoroutine(IdleRandomAnimation());
    }

    IEnumerator IdleRandomAnimation()
    {
        // The value moves 0.01 per frame until its truncated whole part equals random. Going from
        // 0 up to 2 takes about 200 frames, while coming down from 2.0 to 1 ends after a single
        // step at 1.99.
        while (random != (int)animator.GetFloat("Idle"))
        {
            yield return null;

            if (random > (int)animator.GetFloat("Idle"))
            {
                animator.SetFloat("Idle", animator.GetFloat("Idle") + 0.01f);
            }
            else if (random < (int)animator.GetFloat("Idle"))
            {
                animator.SetFloat("Idle", animator.GetFloat("Idle") - 0.01f);
            }
        }

        if (random == (int)animator.GetFloat("Idle"))
        {
            yield return new WaitForSeconds(8);
            random = Random.Range(0, maxIdleAnim);

            StartCoroutine(IdleRandomAnimation());
        }
    }

    public void DisableThings()
    {
        GetComponent<EnemyRobotShooter>().agent.enabled = false;
    }
}
