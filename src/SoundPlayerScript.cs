/*
 * A persistent singleton that plays one-shot clips through its AudioSource, and SoundsScript sends
 * its sounds here. A second instance destroys itself in Awake. OnDestroy hands the Instance
 * reference to another instance if one is found.
 */
using UnityEngine;

public class SoundPlayerScript : MonoBehaviour
{
    public static SoundPlayerScript Instance;
    public AudioSource mySource;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            if (Instance != this)
                Destroy(gameObject);
        }
    }

    public void PlaySound(AudioClip c, float v, float volumeMultiplier = 1)
    {
        // The source is fetched lazily. If the object has no AudioSource, the call does nothing.
        if (!mySource)
        {
            mySource = GetComponent<AudioSource>();

            if (!mySource)
            {
                return;
            }
        }

        mySource.PlayOneShot(c, v * volumeMultiplier);
    }

    public void PlaySound(Sound s)
    {
        PlaySound(s.Clip, s.Volume, 1);
    }

    public void PlaySound(Sound s, float volumeMultiplier)
    {
        // The multiplier is folded into the volume here and 1 is passed on, so it is applied only
        // once.
        PlaySound(s.Clip, s.Volume * volumeMultiplier, 1);
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }

        foreach (SoundPlayerScript sound in FindObjectsOfType(GetType()))
        {
            if (sound != this)
            {
                Instance = sound;
            }
        }
    }
}
