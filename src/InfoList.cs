/*
 * Tracks one car's progress along the track's checkpoints, which are children of
 * trackInfo.checkPoints linked in order through LapTriggerScript.nextTrigger. Only the expected
 * next checkpoint counts. Once a car has passed as many checkpoints as there are, its lap count
 * rises. Reaching GameManager.totalLaps ends its race and tells GameManager when it is the
 * player's car.
 */
using UnityEngine;
using TMPro;

public class InfoList : MonoBehaviour
{
    private string CheckPoint = "CheckPoint";

    public int totalCheckPoints;
    public int lapNo;
    public int triggerCount;
    public float distanceToNextTrigger;
    public float prevDistance;
    public Transform nextLapTrigger;
    Transform m_Transform;
    public int rank;
    float minDistance;
    public TextMeshPro textMesh;
    public bool isPlayerCar;

    void Start()
    {
        // Every car starts expecting the first child, and a lap needs as many correct hits as
        // there are children.
        nextLapTrigger = GameManager.instance.trackInfo.checkPoints.GetChild(0);
        totalCheckPoints = GameManager.instance.trackInfo.checkPoints.childCount;
        m_Transform = GetComponent<Transform>();
        textMesh.gameObject.SetActive(false);
        distanceToNextTrigger = Vector3.Distance(nextLapTrigger.position, m_Transform.position);
        distanceToNextTrigger = Mathf.Abs(distanceToNextTrigger);
        prevDistance = distanceToNextTrigger;

        // In mode 1 the label appears 5 seconds in, after the start countdown.
        if (PlayerPrefs.GetInt("Mode") == 1)
            Invoke("EnableTextMesh", 5f);
    }

    void EnableTextMesh()
    {
        textMesh.gameObject.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        // Refreshed every frame against the current target checkpoint.
        distanceToNextTrigger = Vector3.Distance(nextLapTrigger.position, m_Transform.position);
        distanceToNextTrigger = Mathf.Abs(distanceToNextTrigger);
    }

    private void OnTriggerEnter(Collider col)
    {
        if (col.CompareTag(CheckPoint) && nextLapTrigger != null)
        {
            if (nextLapTrigger == col.transform)
            {
                triggerCount += 1;

                if (isPlayerCar)
                {
                    GameManager.instance.wrongWayText.SetActive(false);
                }

                nextLapTrigger = col.GetComponent<LapTriggerScript>().nextTrigger.transform;
                // With 10 checkpoints, the tenth correct hit raises lapNo and resets triggerCount
                // to 0.
                if (triggerCount == totalCheckPoints)
                {
                    lapNo++;
                    triggerCount = 0;

                    if (lapNo >= GameManager.instance.totalLaps)
                    {
                        if (isPlayerCar)
                            GameManager.instance.MissionComplete();

                        textMesh.gameObject.SetActive(false);
                    }
                    else
                    {
                        if (isPlayerCar)
                            GameManager.instance.LapComplete();
                    }
                }
            }
            else
            {
                // Hitting a checkpoint other than the expected one shows the warning in mode 1,
                // and the next correct hit hides it.
                if (isPlayerCar && GameManager.instance.currentMode == 1)
                    GameManager.instance.wrongWayText.SetActive(true);
            }
        }
    }
}
