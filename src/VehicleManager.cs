/*
 * Gives other scripts the active vehicle through Instance, which keeps the first manager that
 * wakes.
 */
using UnityEngine;

public class VehicleManager : MonoBehaviour
{
    public static VehicleManager Instance;
    public VehicleData ActiveVehicle;

    void Awake()
    {
        Instance = Instance == null ? this : Instance;
    }

    public VehicleData GetActiveVehicle()
    {
        return ActiveVehicle;
    }
}
