/*
 * Coin store panel: each reward button records which pack was chosen and asks for a rewarded
 * video, trying the Unity Ads placement first and the AppLovin rewarded interstitial second.
 * RewardUser pays for the recorded pack and keeps per-pack video counts in PlayerPrefs, so
 * progress toward the larger packs survives closing the panel. Purchase buttons hand off to
 * MyIAPManager_GT, found once in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class IAPPanel : MonoBehaviour
{
    public Text coinsText;
    public Text reward1Text;
    public Text reward2Text;
    int v1Count;
    int v2Count;
    int v3Count;

    /// <summary>
    /// Pack chosen by the last button; it is 0 before any choice, which RewardUser treats like pack
    /// 3.
    /// </summary>
    int currentReward;

    MyIAPManager_GT myIAPManager;

    void Start()
    {
        myIAPManager = FindObjectOfType<MyIAPManager_GT>();
    }

    /// <summary>
    /// Refreshes the coin count and the saved video counts every time the panel opens.
    /// </summary>
    void OnEnable()
    {
        v2Count = PlayerPrefs.GetInt("Video2Count");
        v3Count = PlayerPrefs.GetInt("Video3Count");
        coinsText.text = PlayerPrefs.GetInt("Coins").ToString();
        reward1Text.text = "0 / 1";
        reward2Text.text = v2Count + " / 3";
    }

    public void RewardCoinPack1()
    {
        currentReward = 1;
        ShowRewardedAd();
    }

    public void RewardCoinPack2()
    {
        currentReward = 2;
        ShowRewardedAd();
    }

    public void RewardCoinPack3()
    {
        currentReward = 3;
        ShowRewardedAd();
    }

    /// <summary>
    /// Pack 1 pays 300 at once, and pack 2 pays 1500 on every third counted video: a saved count of
    /// 2 becomes 3, resets to 0 and pays. Pack 3 pays 3000 on every fifth video and updates no
    /// label.
    /// </summary>
    public void RewardUser()
    {
        if (currentReward == 1)
        {
            int coins = PlayerPrefs.GetInt("Coins");
            coins += 300;
            PlayerPrefs.SetInt("Coins", coins);
            coinsText.text = coins.ToString();
        }
        else if (currentReward == 2)
        {
            v2Count++;
            if (v2Count >= 3)
            {
                v2Count = 0;
                int coins = PlayerPrefs.GetInt("Coins");
                coins += 1500;
                PlayerPrefs.SetInt("Coins", coins);
                coinsText.text = coins.ToString();
            }
            reward2Text.text = v2Count + " / 3";
            PlayerPrefs.SetInt("Video2Count", v2Count);
        }
        else
        {
            v3Count++;
            if (v3Count >= 5)
            {
                v3Count = 0;
                int coins = PlayerPrefs.GetInt("Coins");
                coins += 3000;
                PlayerPrefs.SetInt("Coins", coins);
                coinsText.text = coins.ToString();
            }
            PlayerPrefs.SetInt("Video3Count", v3Count);
        }
    }

    public void RemoveAds()
    {
        myIAPManager.RemoveAds();
    }

    public void UnlockAllVehicles()
    {
        myIAPManager.UnlockAllVehicles();
    }

    public void UnlockAllLevels()
    {
        myIAPManager.UnlockAllLevels();
    }

    public void Back()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// If neither provider has an ad ready, nothing happens and no reward is recorded.
    /// </summary>
    public void ShowRewardedAd()
    {
        if (UnityEngine.Advertisements.Advertisement.IsReady("rewardedVideo"))
        {
            var options = new UnityEngine.Advertisements.ShowOptions { resultCallback = HandleShowResult };
            UnityEngine.Advertisements.Advertisement.Show("rewardedVideo", options);
        }
        else if (AppLovin.IsIncentInterstitialReady())
        {
            AppLovin.ShowRewardedInterstitial();
        }
    }

    /// <summary>
    /// Only a finished view calls Data_GT.RewardedAdWatched; skipped and failed views are just
    /// logged.
    /// </summary>
    private void HandleShowResult(UnityEngine.Advertisements.ShowResult result)
    {
        switch (result)
        {
            case UnityEngine.Advertisements.ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                Data_GT.RewardedAdWatched();
                break;
            case UnityEngine.Advertisements.ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case UnityEngine.Advertisements.ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }
}
