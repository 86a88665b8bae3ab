/*
 * Level picker: the content strip slides 400 units per step between levels 0 and 14, showing each
 * level's laps and opponents, and buttons up to the saved LevelsUnlocked become clickable.
 * canClick blocks a new slide until Move ends, and OnDisable completes an interrupted slide.
 * SelectLevel saves the chosen index and loads the race scene, where GameManager reads it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelSelection : MonoBehaviour
{
    public GameObject vehicleSelectionPanel;
    public GameObject loadingPanel;

    /// <summary>
    /// A button's index here is the level number checked against LevelsUnlocked.
    /// </summary>
    public Button[] levelButtons;

    public Text opponentsText;
    public Text lapsText;

    /// <summary>
    /// Indexed by level, so this array and laps both need entries 0 to 14.
    /// </summary>
    public int[] opponents;
    public int[] laps;

    public GameObject selectButton;

    public RectTransform content;

    WaitForSeconds wait = new WaitForSeconds(0.01f);

    /// <summary>
    /// Level shown by the slider, kept between 0 and 14 by Left and Right.
    /// </summary>
    public int currenLevel;

    bool canClick = true;

    /// <summary>
    /// Position where the running slide will stop, used by OnDisable.
    /// </summary>
    Vector3 slideEnd;

    void OnEnable()
    {
        lapsText.text = laps[currenLevel].ToString();
        opponentsText.text = opponents[currenLevel].ToString();
        CheckUnlockLevels();
    }

    /// <summary>
    /// Disabling the panel stops Move, so a slide still running is finished here.
    /// </summary>
    void OnDisable()
    {
        if (!canClick)
        {
            content.anchoredPosition = slideEnd;
            canClick = true;
        }
    }

    /// <summary>
    /// Buttons are set to 0, 0.1 … 1.1, then 1.2 down to 0.9, then 0.8 up to 1, where they stay.
    /// There is one step per wait.
    /// </summary>
    IEnumerator ButtonsAnim()
    {
        Vector3 scale = Vector3.zero;
        Vector3 scaleInc = new Vector3(0.1f, 0.1f, 0.1f);
        for (int i = 0; i < 12; i++)
        {
            yield return wait;
            for (int j = 0; j < levelButtons.Length; j++)
            {
                levelButtons[j].transform.localScale = scale;
            }
            scale += scaleInc;
        }

        for (int i = 0; i < 4; i++)
        {
            yield return wait;
            for (int j = 0; j < levelButtons.Length; j++)
            {
                levelButtons[j].transform.localScale = scale;
            }
            scale -= scaleInc;

        }

        for (int i = 0; i < 3; i++)
        {
            yield return wait;
            for (int j = 0; j < levelButtons.Length; j++)
            {
                levelButtons[j].transform.localScale = scale;
            }
            scale += scaleInc;

        }
    }

    public void Left()
    {
        // Ignored while a slide runs, so the level index and the content position stay in step.
        if (canClick)
        {
            if (currenLevel > 0)
            {
                canClick = false;

                currenLevel--;
                StartCoroutine(Move(20));
                lapsText.text = laps[currenLevel].ToString();
                opponentsText.text = opponents[currenLevel].ToString();

            }
        }
    }

    public void Right()
    {
        if (canClick)
        {
            if (currenLevel < 14)
            {
                canClick = false;
                currenLevel++;
                StartCoroutine(Move(-20));
                lapsText.text = laps[currenLevel].ToString();
                opponentsText.text = opponents[currenLevel].ToString();

            }
        }
    }

    /// <summary>
    /// Moves the content by toMove units on each of 20 waits, 400 in total, so Right's -20 takes x
    /// from 0 to -400. slideEnd is computed from the start so that OnDisable can jump straight
    /// there.
    /// </summary>
    IEnumerator Move(int toMove)
    {
        Vector3 pos = content.anchoredPosition;
        slideEnd = pos + new Vector3(toMove * 20, 0, 0);

        for (int i = 0; i < 20; i++)
        {
            yield return wait;
            pos.x += toMove;
            content.anchoredPosition = pos;
        }
        canClick = true;
    }

    public void Back()
    {
        vehicleSelectionPanel.SetActive(true);
        gameObject.SetActive(false);
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);
    }

    public void SelectLevel(int i)
    {
        loadingPanel.SetActive(true);
        PlayerPrefs.SetInt("CurrentLevel", i);
        // Loads in the background while the loading panel shows, and GameManager.Awake reads
        // CurrentLevel there.
        SceneManager.LoadSceneAsync("highway");
        SoundManager.instance.PlayOneShotClip(SoundManager.instance.buttonClickClip);
    }

    public void CheckUnlockLevels()
    {
        int _levelsUnlocked = PlayerPrefs.GetInt("LevelsUnlocked");
        for (int i = 0; i < levelButtons.Length; i++)
        {
            // Buttons 0 to LevelsUnlocked inclusive are open, so a saved 2 opens three buttons;
            // child 1 is shown only on the locked ones.
            if (i <= _levelsUnlocked)
            {
                levelButtons[i].interactable = true;
                levelButtons[i].transform.GetChild(1).gameObject.SetActive(false);

            }
            else
            {
                levelButtons[i].interactable = false;
                levelButtons[i].transform.GetChild(1).gameObject.SetActive(true);
            }
        }

        // Replays the pop-in whenever the panel opens, since OnEnable calls this method.
        StartCoroutine(ButtonsAnim());
    }
}
