using UnityEngine;

/// <summary>
/// Data of one level, read by GameManager when the level starts: objectives in order, the vehicle for
/// each objective at the same index, and the level's settings.
/// </summary>
public class LevelStats : MonoBehaviour {

    public Transform[] objectives;
    public Transform[] objVehicles;

    public bool healthBar, loadVehicle, updateVehicle;

    public float levelTime;
}
