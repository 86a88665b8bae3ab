using UnityEngine;

public static class Data_GT
{
    /// <summary>
    /// Pays the reward that the open store panel picked.
    /// </summary>
    public static void RewardedAdWatched()
    {
        Object.FindObjectOfType<IAPPanel>().RewardUser();
    }
}
