using UnityEngine;

/// <summary>
/// Marks a vehicle whose engine sound GameManager switches on and off with its AudioSource.
/// </summary>
public class VehicleSoundController : MonoBehaviour {
}
