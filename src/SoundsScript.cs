/*
 * Looks up named sounds from an inspector list and plays them through SoundPlayerScript.Instance
 * with a global volume multiplier. After the first search, lookups by name are cached in a
 * dictionary. Only the first Awake sets Instance, and later instances stay alive. OnDestroy passes
 * the reference to another instance if one exists.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SoundsScript : MonoBehaviour
{
    public static SoundsScript Instance { get; private set; }
    public List<Sound> sounds;
    Dictionary<string, Sound> namedSounds = new Dictionary<string, Sound>();

    float volumeMultiplier = 1;

    public bool sortAlphabetically;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }

        foreach (SoundsScript sound in FindObjectsOfType(GetType()))
        {
            if (sound != this)
            {
                Instance = sound;
            }
        }
    }

    public void SetVolumeMultiplier (float f)
    {
        volumeMultiplier = f;
    }

    public void PlaySound(string name)
    {
        Sound s = GetSound(name);

        if (s != null)
        {
            // Example: a sound with Volume 0.8 and a multiplier of 0.5 plays at 0.4.
            SoundPlayerScript.Instance.PlaySound(s, volumeMultiplier);
        }
        else
        {
            Debug.LogError("Sound " + name + " is not defined!");
            return;
        }
    }

    public void PlaySound(AudioClip c, float volume)
    {
        if (c != null)
        {
            SoundPlayerScript.Instance.PlaySound(c, volume, volumeMultiplier);
        }
        else
        {
            Debug.LogError("Sound " + c + " is null!");
        }
    }

    public Sound GetSound (string name)
    {
        Sound s = null;

        if (namedSounds.ContainsKey(name))
        {
            s = namedSounds[name];
        }
        else
        {
            s = sounds.Find(t => t.Name == name);
            // Misses are cached too, as null. Later calls for that name skip the list search and
            // still report the sound as undefined.
            namedSounds.Add(name, s);
        }

        return s;
    }

    private void OnValidate()
    {
        // Editor toggle: ticking it sorts the list by name once, then clears itself.
        if (sortAlphabetically)
        {
            sounds = sounds.OrderBy(t => t.Name).ToList();
            sortAlphabetically = false;
        }
    }

    public static void Button()
    {
        if (Instance)
        {
            Instance.PlaySound("buttonClick");
        }
    }
}
