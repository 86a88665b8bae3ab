/*
 * Handles the player car's pickups: coin triggers add 50 and save the total at once, and nitro
 * triggers top up the controller's NoS. The end point calls GameManager.MissionComplete, whose own
 * guard ignores repeats.
 */
using UnityEngine;

public class M_CarController : MonoBehaviour
{
    public ParticleSystem coinsPS;
    public ParticleSystem nitroPS;
    RCC_CarControllerV3 rCC_Car;

    string Coins = "Coins";
    string Nitro = "Nitro";
    string EndPoint = "EndPoint";

    void Start()
    {
        rCC_Car = GetComponent<RCC_CarControllerV3>();
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.CompareTag(Coins))
        {
            col.gameObject.SetActive(false);
            coinsPS.Play();
            GameManager.instance.coins += 50;
            // Saved on every pickup, which is why MissionFail has no coins to save.
            PlayerPrefs.SetInt("Coins", GameManager.instance.coins);
            GameManager.instance.coinsTextGameplay.text = GameManager.instance.coins.ToString();
            SoundManager.instance.PlayOneShotClip(SoundManager.instance.coinPickClip);
        }
        else if (col.CompareTag(Nitro))
        {
            rCC_Car.NoS += 50f;
            // Capped at 100, so 70 plus 50 becomes 100.
            rCC_Car.NoS = Mathf.Clamp(rCC_Car.NoS, 0f, 100f);
            col.gameObject.SetActive(false);
            nitroPS.Play();
            SoundManager.instance.PlayOneShotClip(SoundManager.instance.nitroPickClip);
        }
        else if (col.CompareTag(EndPoint))
        {
            print("endPoint");
            GameManager.instance.MissionComplete();
        }
    }
}
