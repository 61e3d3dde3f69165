using UnityEngine;

/// <summary>
/// Sits on the main camera and tells whether it is below the water surface.
/// </summary>
public class WaterDetectionHandler : MonoBehaviour
{
    public float WaterSurfaceHeight = 0.0f;

    public bool IsInWater
    {
        get { return transform.position.y < WaterSurfaceHeight; }
    }
}
