using UnityEngine;

/// <summary>
/// One instance across both scenes: the copy built again with the home scene destroys itself.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;

    public AudioSource bgAudioSource;
    public AudioSource effectsAudioSource;

    public AudioClip buttonClickClip;
    public AudioClip bipClip;
    public AudioClip beepClip;
    public AudioClip coinsCounting;
    public AudioClip levelCompleteClip;
    public AudioClip coinPopClip;
    public AudioClip coinPickClip;
    public AudioClip nitroPickClip;

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void PlayOneShotClip(AudioClip clip)
    {
        effectsAudioSource.PlayOneShot(clip);
    }
}
