using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CarPos
{
    public InfoList infoList;
}

/// <summary>
/// Ranks the cars every frame: more laps first, then more checkpoints in this lap, then the
/// shorter distance to the next checkpoint.
/// </summary>
public class PositionManager : MonoBehaviour
{
    public List<CarPos> listOfCars;

    void Update()
    {
        List<CarPos> ranked = new List<CarPos>(listOfCars);
        ranked.Sort(CompareCars);
        for (int i = 0; i < ranked.Count; i++)
        {
            ranked[i].infoList.rank = i + 1;
            ranked[i].infoList.textMesh.text = (i + 1).ToString();
        }
    }

    int CompareCars(CarPos a, CarPos b)
    {
        if (a.infoList.lapNo != b.infoList.lapNo)
            return b.infoList.lapNo.CompareTo(a.infoList.lapNo);
        if (a.infoList.triggerCount != b.infoList.triggerCount)
            return b.infoList.triggerCount.CompareTo(a.infoList.triggerCount);
        return a.infoList.distanceToNextTrigger.CompareTo(b.infoList.distanceToNextTrigger);
    }
}
