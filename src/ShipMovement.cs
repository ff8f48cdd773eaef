using UnityEngine;

/// <summary>
/// Marks the ship; GameManager switches on the ship's controls and camera when it is the player.
/// </summary>
public class ShipMovement : MonoBehaviour {
}
