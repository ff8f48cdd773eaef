using UnityEngine;

/// <summary>
/// The robot player's own part beside ThirdPersonUserControl: its upper body, which the robot camera
/// follows, and its shooting mode.
/// </summary>
public class PlayerController : MonoBehaviour {

    /// <summary>
    /// Upper-body transform; the robot camera follows its first child.
    /// </summary>
    public Transform dummyUperRotation;

    public void ActivateShootingMode()
    {
        GetComponent<Animator>().SetBool("Shoot", true);
    }
}
