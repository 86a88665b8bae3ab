/*
 * Drives the home menu. Start applies first-run defaults and shows the saved sound and coin
 * values, and the buttons switch between the main, mode, vehicle, store, settings and quit panels
 * with a click sound. The chosen mode is saved under Mode for the race scene's GameManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
    public GameObject mainPanel;
    public GameObject modePanel;
    public GameObject vehicleSelectionPanel;
    public GameObject storePanel;
    public GameObject settingsPanel;
    public GameObject removeAdsButton;
    public Text coinsText;
    int coins;

    public GameObject quitPanel;

    void Start()
    {
        // Undoes a zero time scale left by pausing in a race before returning home.
        Time.timeScale = 1;
        // A missing Sound key would read as 0 and mute the game, so first run stores full volume.
        if (!PlayerPrefs.HasKey("Sound"))
        {
            PlayerPrefs.SetFloat("Sound", 1f);
        }
        AudioListener.volume = PlayerPrefs.GetFloat("Sound");


        // Both tilt and steering-wheel steering are turned off only on first run; later runs keep
        // whatever RCC_Settings holds.
        if (!PlayerPrefs.HasKey("Controls"))
        {
            PlayerPrefs.SetInt("Controls", 0);
            RCC_Settings.Instance.useAccelerometerForSteering = false;
            RCC_Settings.Instance.useSteeringWheelForSteering = false;
        }

        coins = PlayerPrefs.GetInt("Coins");
        coinsText.text = coins.ToString();

        // A missing RemoveAds key reads as 0, which leaves the button visible.
        if (PlayerPrefs.GetInt("RemoveAds", 0) == 1)
        {
            removeAdsButton.SetActive(false);
        }
    }

    public void Play()
    {
        modePanel.SetActive(true);
        mainPanel.SetActive(false);
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);
    }

    public void OpenBikesPanel()
    {
        modePanel.SetActive(false);
        vehicleSelectionPanel.SetActive(true);
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);
    }

    public void SelectMode(int i)
    {
        // 0 starts the timed run in GameManager, and any other value starts a lap race.
        PlayerPrefs.SetInt("Mode", i);

        vehicleSelectionPanel.SetActive(true);
        modePanel.SetActive(false);
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);

    }

    public void BackFromModeSelection()
    {
        modePanel.SetActive(false);
        mainPanel.SetActive(true);

        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);
    }

    public void OpenStore()
    {
        storePanel.SetActive(true);
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);
    }

    public void OpenSettings()
    {
        settingsPanel.SetActive(true);
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);
    }

    public void CloseSettings()
    {
        settingsPanel.SetActive(false);
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);
    }

    public void RateUs()
    {
        // Opens this app's store page through the market scheme, using the build's identifier.
        Application.OpenURL("market://details?id=" + Application.identifier);

        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);
    }

    public void MoreGame()
    {
        Application.OpenURL("https://play.google.com/store/apps/developer?id=Example+Studio");

        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);
    }

    public void Quit()
    {
        quitPanel.SetActive(true);
    }

    public void QuitYes()
    {
        // Application.Quit is ignored in the editor.
        Application.Quit();
    }

    public void QuitNo()
    {
        quitPanel.SetActive(false);
    }
}
