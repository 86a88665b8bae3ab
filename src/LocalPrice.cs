/*
 * Fills a price label once at Start from one of MyIAPManager_GT's static price strings, picked by
 * the first true flag in the order remove ads, vehicles, levels; with no flag set the label keeps
 * its text.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class LocalPrice : MonoBehaviour
{
    public Text price;
    public bool isRemoveAd;
    public bool isUnlockAllVehicles;
    public bool isUnlockAllLevels;

    void Start() {
        if (isRemoveAd) {
            price.text = MyIAPManager_GT.removeAdsPriceText;
        }
        else if (isUnlockAllVehicles) {
            price.text = MyIAPManager_GT.unlockAllVehiclesPriceText;
        }
        else if (isUnlockAllLevels) {
            price.text = MyIAPManager_GT.unlockAllLevelsPriceText;

        }
    }
}
