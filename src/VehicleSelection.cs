using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Vehicle panel: only the first vehicle is open unless UnlockAllVehicles is 1. Child 1 is shown
/// on locked buttons.
/// </summary>
public class VehicleSelection : MonoBehaviour
{
    public GameObject modePanel;
    public GameObject levelSelectionPanel;

    public Button[] vehicleButtons;

    void OnEnable()
    {
        bool allUnlocked = PlayerPrefs.GetInt("UnlockAllVehicles") == 1;
        for (int i = 0; i < vehicleButtons.Length; i++)
        {
            bool open = i == 0 || allUnlocked;
            vehicleButtons[i].interactable = open;
            vehicleButtons[i].transform.GetChild(1).gameObject.SetActive(!open);
        }
    }

    /// <summary>
    /// Stores the index that GameManager reads as CurrentVehicle in Awake.
    /// </summary>
    public void SelectVehicle(int i)
    {
        PlayerPrefs.SetInt("CurrentVehicle", i);
        levelSelectionPanel.SetActive(true);
        gameObject.SetActive(false);
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);
    }

    public void Back()
    {
        modePanel.SetActive(true);
        gameObject.SetActive(false);
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);
    }
}
