using UnityEngine;

public class TrackInfo : MonoBehaviour
{
    // Its children are the checkpoints in driving order.
    public Transform checkPoints;
}
