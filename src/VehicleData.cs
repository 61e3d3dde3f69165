using UnityEngine;

/// <summary>
/// The camera points on a vehicle, children of its transform.
/// </summary>
public class VehicleData : MonoBehaviour
{
    public Transform Camera1stPersonTransform_Bike;
    public Transform Camera3rdPersonTransform;
}
