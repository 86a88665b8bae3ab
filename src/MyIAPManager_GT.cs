using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Registers the three non-consumable products and grants each once its purchase completes.
/// </summary>
public class MyIAPManager_GT : MonoBehaviour, IStoreListener
{
    public const string removeAdsId = "remove_ads";
    public const string unlockAllVehiclesId = "unlock_all_vehicles";
    public const string unlockAllLevelsId = "unlock_all_levels";

    public static string removeAdsPriceText;
    public static string unlockAllVehiclesPriceText;
    public static string unlockAllLevelsPriceText;

    StoreController storeController;

    void Awake()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance();
        builder.AddProduct(removeAdsId, ProductType.NonConsumable);
        builder.AddProduct(unlockAllVehiclesId, ProductType.NonConsumable);
        builder.AddProduct(unlockAllLevelsId, ProductType.NonConsumable);
        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(StoreController controller)
    {
        storeController = controller;
        removeAdsPriceText = controller.WithID(removeAdsId).localizedPriceString;
        unlockAllVehiclesPriceText = controller.WithID(unlockAllVehiclesId).localizedPriceString;
        unlockAllLevelsPriceText = controller.WithID(unlockAllLevelsId).localizedPriceString;
    }

    public void RemoveAds()
    {
        storeController.InitiatePurchase(removeAdsId);
    }

    public void UnlockAllVehicles()
    {
        storeController.InitiatePurchase(unlockAllVehiclesId);
    }

    public void UnlockAllLevels()
    {
        storeController.InitiatePurchase(unlockAllLevelsId);
    }

    /// <summary>
    /// 14 is the last level index of LevelSelection and GameManager.
    /// </summary>
    public void ProcessPurchase(Product product)
    {
        if (product.id == removeAdsId)
            PlayerPrefs.SetInt("RemoveAds", 1);
        else if (product.id == unlockAllVehiclesId)
            PlayerPrefs.SetInt("UnlockAllVehicles", 1);
        else if (product.id == unlockAllLevelsId)
            PlayerPrefs.SetInt("LevelsUnlocked", 14);
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("Purchase of " + product.id + " failed: " + reason);
    }
}
