// Stand-in for the car physics package (RCC_*), not rebuilt: no car drives itself; these hold the
// fields that src/ sets and reads.
using UnityEngine;

public class RCC_CarControllerV3 : MonoBehaviour
{
    public bool canControl = true;
    public float NoS;

    /// <summary>Puts the car upright and stops it where it is.</summary>
    public void RespawnCar()
    {
        transform.rotation = Quaternion.identity;
        GetComponent<Rigidbody>().velocity = Vector3.zero;
    }
}

public class RCC_AICarController : MonoBehaviour
{
    public RCC_AIWaypointsContainer waypointsContainer;
}

public class RCC_AIWaypointsContainer : MonoBehaviour
{
}

public class RCC_Camera : MonoBehaviour
{
    public Transform playerCar;
}

public class RCC_Settings
{
    public static RCC_Settings Instance = new RCC_Settings();
    public bool useAccelerometerForSteering = true;
    public bool useSteeringWheelForSteering = true;
}
