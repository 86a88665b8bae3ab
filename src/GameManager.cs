/*
 * Runs one race scene. Awake reads the saved level, vehicle and mode from PlayerPrefs and spawns
 * the player's vehicle. In lap races it also spawns the level's AI cars, and LightsAnim then
 * counts down and releases them. Mode 0 is a timed run driven by TimerCoroutine; any other mode is
 * a lap race whose progress arrives from InfoList through LapComplete and MissionComplete.
 * MissionComplete and MissionFail share the isGameOver flag, so whichever runs first decides the
 * outcome and the other returns. The restart, next and home buttons change or reload scenes, and
 * the next Awake reads PlayerPrefs again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using System.Collections.Generic;

/// <summary>
/// Per-level race setup, indexed by the saved CurrentLevel; levelVehicles and
/// rCC_AIWaypointsContainer are paired by index, and totalVehicles counts the player as well as the
/// AI cars.
/// </summary>
[System.Serializable]
public class LevelsInfo
{
    public GameObject[] levelVehicles;
    public RCC_AIWaypointsContainer[] rCC_AIWaypointsContainer;
    public Transform endPoint;
    public int totalVehicles;
    public int laps;
}

public class GameManager : MonoBehaviour
{
    public GameObject pausePanel;
    public GameObject gameplayPanel;
    public GameObject missionCompletePanel;
    public GameObject missionFailPanel;

    public GameObject[] vehiclesPrefabs;
    GameObject vehicleObj;
    public GameObject adsCallerComplete;
    public GameObject adsCallerFail;
    public GameObject confetti;
    public GameObject nextButton;

    public Transform endPoint;
    public Transform endPointPositions;

    [Space]
    public Text coinsTextGameplay;
    public Text coinsTextGameover;
    public Text coinsTextGameComplete;
    public Text timerText;
    public Text lapsText;
    public Text positionText;
    public Text countText;
    public GameObject wrongWayText;

    public Image nitroBar;

    [Space]
    public RCC_Camera rCC_Camera;
    public TrackInfo trackInfo;
    public PositionManager positionManager;
    public LevelsInfo[] levelsInfo;

    int currentLevel;
    int currentVehicle;

    /// <summary>
    /// 0 is the timed run and any other value is a lap race; InfoList shows the wrong-way warning
    /// only when it is 1.
    /// </summary>
    [HideInInspector]
    public int currentMode;
    /// <summary>
    /// Set by whichever of MissionComplete or MissionFail runs first; later calls to either return
    /// early, and TimerCoroutine checks it before failing.
    /// </summary>
    bool isGameOver;

    /// <summary>
    /// Running coin total, loaded in Awake and saved to PlayerPrefs by pickups and by
    /// MissionComplete.
    /// </summary>
    [HideInInspector]
    public int coins;

    /// <summary>
    /// Laps needed to finish; InfoList ends a car's race when its lapNo reaches this, and only lap
    /// races set it.
    /// </summary>
    [HideInInspector]
    public int totalLaps;

    /// <summary>
    /// Set by the latest Awake; InfoList and M_CarController reach the running manager through it.
    /// </summary>
    public static GameManager instance;

    Coroutine writeTextCoroutine;

    /// <summary>
    /// Shared 0.02-second step for WriteText and CoinsCounter, reused instead of a new
    /// WaitForSeconds per step.
    /// </summary>
    WaitForSeconds wait = new WaitForSeconds(0.02f);

    public Material redLightsMat;
    public Material greenLightsMat;

    /// <summary>
    /// Zero-based, so the label shows it plus one.
    /// </summary>
    int currentLap;
    /// <summary>
    /// Filled in Awake for lap races and held with canControl off until the countdown reaches Go.
    /// </summary>
    public RCC_CarControllerV3[] aiVehicles;

    string colonText = " : ";
    int timeLeft;
    WaitForSeconds waitOneSec = new WaitForSeconds(1f);

    /// <summary>
    /// Null in lap races, which is why both end methods check it before stopping it.
    /// </summary>
    Coroutine timerCoroutine;

    public Material arrowsMat;
    /// <summary>
    /// Horizontal offset that Update advances each frame to scroll the arrow texture.
    /// </summary>
    Vector2 arrowMatOffset;

    WaitForSeconds waitTemp = new WaitForSeconds(0.01f);

    public Image[] stars;
    public Sprite starYellow;
    public Sprite starGrey;

    private void Awake()
    {
        instance = this;

        // Time.timeScale carries over between scenes, so a reload from the pause panel would
        // otherwise start frozen.
        Time.timeScale = 1;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // A missing key reads as 0 and mutes the game; MainMenu writes 1 on first run.
        AudioListener.volume = PlayerPrefs.GetFloat("Sound");

        currentLevel = PlayerPrefs.GetInt("CurrentLevel");
        currentVehicle = PlayerPrefs.GetInt("CurrentVehicle");
        currentMode = PlayerPrefs.GetInt("Mode");

        coins = PlayerPrefs.GetInt("Coins");

        // The saved vehicle index must be a valid position in vehiclesPrefabs.
        vehicleObj = Instantiate(vehiclesPrefabs[currentVehicle]);
        coinsTextGameplay.text = coins.ToString();

        // Mode 0 is a 150-second timed run with no laps, end point or ranking, so the position
        // manager component is removed and the player's label is hidden.
        if (currentMode == 0)
        {
            lapsText.gameObject.SetActive(false);
            endPoint.gameObject.SetActive(false);
            Destroy(positionManager);
            vehicleObj.GetComponent<InfoList>().textMesh.gameObject.SetActive(false);
            timerText.transform.parent.gameObject.SetActive(true);

            timeLeft = 150;
            timerCoroutine = StartCoroutine(TimerCoroutine());
        }
        else
        {
            // Capacity only; cars are added below, the AI cars first and the player last.
            positionManager.listOfCars = new List<CarPos>(levelsInfo[currentLevel].totalVehicles);
            // One slot per non-player vehicle, so levelVehicles may hold at most totalVehicles - 1
            // entries; totalVehicles 6 allows indices 0 to 4.
            aiVehicles = new RCC_CarControllerV3[levelsInfo[currentLevel].totalVehicles - 1];
            for (int i = 0; i < levelsInfo[currentLevel].levelVehicles.Length; i++)
            {
                GameObject clone = Instantiate(levelsInfo[currentLevel].levelVehicles[i]);

                CarPos _temp = new CarPos();
                _temp.infoList = clone.GetComponent<InfoList>();
                positionManager.listOfCars.Add(_temp);

                // Each AI car follows the waypoint container at its own index.
                clone.GetComponent<RCC_AICarController>().waypointsContainer = levelsInfo[currentLevel].rCC_AIWaypointsContainer[i];
                aiVehicles[i] = clone.GetComponent<RCC_CarControllerV3>();
                // Kept still until LightsAnim reaches Go.
                aiVehicles[i].canControl = false;
            }
            CarPos temp = new CarPos();
            temp.infoList = vehicleObj.GetComponent<InfoList>();
            positionManager.listOfCars.Add(temp);

            currentLap = 0;
            // With 3 laps the label starts as Lap 1 / 3.
            totalLaps = levelsInfo[currentLevel].laps;
            lapsText.text = "Lap " + (currentLap + 1) + " / " + totalLaps;
            timerText.transform.parent.gameObject.SetActive(false);

            // endPointPositions holds one child per level at the level's index, and the end point
            // takes that child's position and rotation.
            endPoint.position = endPointPositions.GetChild(currentLevel).position;
            endPoint.rotation = endPointPositions.GetChild(currentLevel).rotation;
        }

        // The countdown runs in both modes; in lap races it is what releases the AI cars.
        StartCoroutine(LightsAnim());

        rCC_Camera.playerCar = vehicleObj.transform;
    }

    /// <summary>
    /// Replaces the list with a new empty one sized for the level, dropping any cars already added.
    /// </summary>
    void PopulatePositionManagerData()
    {
        positionManager.listOfCars = new List<CarPos>(levelsInfo[currentLevel].totalVehicles);
    }

    /// <summary>
    /// Shows 3, 2 and 1 one second apart with a bip each, then a beep, and half a second later Go,
    /// about 3.5 seconds in all; Rebind restarts the label's animation for each value. At Go the
    /// red light dims, the green light comes on, the gameplay UI appears and every AI car gets
    /// control. The label hides 1.5 seconds later, and since WaitForSeconds follows Time.timeScale,
    /// pausing stretches the countdown.
    /// </summary>
    IEnumerator LightsAnim()
    {
        redLightsMat.SetColor("_Color", Color.red);
        greenLightsMat.SetColor("_Color", new Color(0f, 0.2f, 0));

        countText.text = "3";
        countText.GetComponent<Animator>().Rebind();
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.bipClip);
        yield return new WaitForSeconds(1f);

        countText.text = "2";
        countText.GetComponent<Animator>().Rebind();
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.bipClip);
        yield return new WaitForSeconds(1f);

        countText.text = "1";
        countText.GetComponent<Animator>().Rebind();
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.bipClip);
        yield return new WaitForSeconds(1f);

        SoundManager.instance.PlayOneShotClip(SoundManager.instance.beepClip);
        yield return new WaitForSeconds(0.5f);

        countText.text = "Go";
        countText.GetComponent<Animator>().Rebind();

        redLightsMat.SetColor("_Color", new Color(0.5f, 0f, 0f));
        greenLightsMat.SetColor("_Color", Color.green);

        gameplayPanel.SetActive(true);

        for (int i = 0; i < aiVehicles.Length; i++)
        {
            aiVehicles[i].canControl = true;
        }

        yield return new WaitForSeconds(1.5f);

        countText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Takes one 0.02-second step per character of str, so its length sets the duration: 10
    /// characters last about 0.2 seconds.
    /// </summary>
    IEnumerator WriteText(string str)
    {
        for (int i = 0; i < str.Length; i++)
        {
            yield return wait;
        }
    }

    /// <summary>
    /// Seconds are zero-padded: 150 shows "2 : 30" and 65 shows "1 : 05". At zero the race fails
    /// with reason 1 unless it has already ended.
    /// </summary>
    public IEnumerator TimerCoroutine()
    {
        // Waits one frame before the first display.
        yield return null;

        // The label is written before each one-second wait, so the last value shown is 0 : 01 and
        // the run fails after that wait; Pause also stops this clock because the wait uses scaled
        // time.
        while (timeLeft > 0)
        {
            timerText.text = (timeLeft / 60) + colonText + (timeLeft % 60).ToString("00");
            yield return waitOneSec;
            timeLeft--;
        }

        if (!isGameOver)
        {
            MissionFail(1);
        }
    }

    public void Update()
    {
        // Scrolls the arrow material by one texture unit per second.
        arrowMatOffset.x += 1f * Time.deltaTime;
        arrowsMat.SetTextureOffset("_MainTex", arrowMatOffset);

        // Keyboard shortcuts: P ends the race as a win, O as a time-out failure.
        if (Input.GetKeyDown(KeyCode.P))
        {
            MissionComplete();
        }
        else if (Input.GetKeyDown(KeyCode.O))
        {
            MissionFail(1);
        }
    }

    public void MissionFail(int reason)
    {
        // Logs before the guard, so repeated calls still print.
        print("MissionFail");
        if (isGameOver)
            return;

        // Coins are not saved here because each pickup already wrote them to PlayerPrefs.
        coinsTextGameover.text = "Coins: " + coins.ToString();

        isGameOver = true;
        gameplayPanel.SetActive(false);

        if (timerCoroutine != null)
            StopCoroutine(timerCoroutine);

        // Only reason 1 changes the title; any other reason keeps the panel's own text.
        if (reason == 1)
            missionFailPanel.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = "Time's Up";

        StartCoroutine(MissionFailCoroutine());
    }

    IEnumerator MissionFailCoroutine()
    {
        yield return waitOneSec;
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.coinsCounting);
        missionFailPanel.SetActive(true);
        vehicleObj.SetActive(false);
    }

    /// <summary>
    /// Adds the 200-coin finish bonus to the total shown on the panel and saves it.
    /// </summary>
    public void MissionComplete()
    {
        if (isGameOver)
            return;
        isGameOver = true;
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.levelCompleteClip);
        coins += 200;
        PlayerPrefs.SetInt("Coins", coins);
        coinsTextGameComplete.text = "Coins: " + coins.ToString();
        if (timerCoroutine != null)
            StopCoroutine(timerCoroutine);
        gameplayPanel.SetActive(false);
        confetti.SetActive(true);

        // Finishing place as held by the player's InfoList, where 1 is first.
        int pos = vehicleObj.GetComponent<InfoList>().rank;

        // Progress unlocks only when this is the furthest unlocked level, fewer than 14 levels are
        // unlocked, and the player took first place. With LevelsUnlocked 3 on level 3, first place
        // saves 4, while second place hides Next and titles the panel Mission Fail. Replaying an
        // earlier level changes neither the title nor the Next button.
        int _levelsUnlocked = PlayerPrefs.GetInt("LevelsUnlocked");
        if (currentLevel >= _levelsUnlocked && _levelsUnlocked < 14)
        {
            if (pos == 1)
            {
                _levelsUnlocked += 1;
                PlayerPrefs.SetInt("LevelsUnlocked", _levelsUnlocked);
                missionCompletePanel.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = "Mission Complete";
            }
            else
            {
                nextButton.SetActive(false);
                missionCompletePanel.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = "Mission Fail";
            }
        }

        // Ranks 1 to 8 get an ordinal; any other rank leaves the sentence without one.
        positionText.text = "You Came at ";
        if (pos == 1)
        {
            positionText.text += "1st";
        }
        else if (pos == 2)
        {
            positionText.text += "2nd";
        }
        else if (pos == 3)
        {
            positionText.text += "3rd";
        }
        else if (pos == 4)
        {
            positionText.text += "4th";
        }
        else if (pos == 5)
        {
            positionText.text += "5th";
        }
        else if (pos == 6)
        {
            positionText.text += "6th";
        }
        else if (pos == 7)
        {
            positionText.text += "7th";
        }
        else if (pos == 8)
        {
            positionText.text += "8th";
        }

        // First place earns 3 stars, second 2, and every other rank 1.
        int starCount = 0;
        if (pos == 1)
        {
            starCount = 3;
        }
        else if (pos == 2)
        {
            starCount = 2;
        }
        else
        {
            starCount = 1;
        }

        // The first starCount images turn yellow and the rest grey: rank 2 with three images gives
        // yellow, yellow, grey.
        for (int i = 0; i < stars.Length; i++)
        {
            if (i < starCount)
            {
                stars[i].sprite = starYellow;

            }
            else
            {
                stars[i].sprite = starGrey;
            }
        }

        positionText.text += " Position";

        // Halved while the result plays and doubled back at the end of MissionCompleteCoroutine.
        SoundManager.instance.bgAudioSource.volume /= 2;

        StartCoroutine(MissionCompleteCoroutine());
    }

    /// <summary>
    /// With three stars the reveal ends about 2.4 seconds after the one-second delay, and the music
    /// volume comes back only after the last star.
    /// </summary>
    IEnumerator MissionCompleteCoroutine()
    {
        yield return waitOneSec;

        missionCompletePanel.SetActive(true);
        vehicleObj.SetActive(false);

        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].gameObject.SetActive(true);
            SoundManager.instance.PlayOneShotClip(SoundManager.instance.coinPopClip);
            yield return new WaitForSeconds(0.8f);
        }

        SoundManager.instance.bgAudioSource.volume *= 2;
    }

    /// <summary>
    /// Adds 100 coins as 50 steps of 2, one every 0.02 seconds, and saves only after the loop ends.
    /// </summary>
    IEnumerator CoinsCounter()
    {
        for (int i = 0; i < 50; i++)
        {
            coins += 2;
            coinsTextGameplay.text = coins.ToString();
            yield return wait;
        }
        PlayerPrefs.SetInt("Coins", coins);
    }

    public void Pause()
    {
        Time.timeScale = 0;
        pausePanel.SetActive(true);
        gameplayPanel.SetActive(false);
        // The velocity is read before the vehicle is deactivated, and Resume writes it back after
        // reactivating it; timeScale 0 also halts physics and every WaitForSeconds here.
        velocity = vehicleObj.GetComponent<Rigidbody>().velocity;
        vehicleObj.SetActive(false);
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);
    }

    /// <summary>
    /// Vehicle velocity saved by Pause for Resume.
    /// </summary>
    Vector3 velocity;

    public void Resume()
    {
        Time.timeScale = 1;
        pausePanel.SetActive(false);
        gameplayPanel.SetActive(true);
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);
        vehicleObj.SetActive(true);
        vehicleObj.GetComponent<Rigidbody>().velocity = velocity;
    }

    public void Home()
    {
        adsCallerFail.SetActive(true);
        adsCallerComplete.SetActive(true);
        // LoadScene completes on the next frame, so the sound call below still runs.
        SceneManager.LoadScene("home");
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);
    }

    public void Restart()
    {
        adsCallerFail.SetActive(true);
        adsCallerComplete.SetActive(true);
        // Reloads the same scene, whose Awake reads the same saved level and vehicle.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);
    }

    public void Next()
    {
        // Levels run from 0 to 14; from level 14, Next replays the same level.
        if (currentLevel < 14)
        {
            currentLevel++;
            PlayerPrefs.SetInt("CurrentLevel", currentLevel);
        }
        adsCallerFail.SetActive(true);
        adsCallerComplete.SetActive(true);
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);
    }

    public void RespawnCar()
    {
        vehicleObj.GetComponent<RCC_CarControllerV3>().RespawnCar();
    }

    public void LapComplete()
    {
        // Called by the player's InfoList after each lap but the last; after the first of 3 laps
        // the label reads Lap 2 / 3.
        currentLap++;
        lapsText.text = "Lap " + (currentLap + 1) + " / " + totalLaps;
    }
}
