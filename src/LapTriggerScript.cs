/*
 * Links a checkpoint to the next one, which InfoList targets after this one is passed.
 */
using UnityEngine;
using TMPro;

public class LapTriggerScript : MonoBehaviour
{
    public GameObject nextTrigger;
    
    void Start()
    {
    }
}
