/*
 * Keeps one persistent music source and cross-fades it to a track picked at random for the current
 * stage. SetStage chooses soundToPlay from a name-keyed dictionary built in Awake. Update then
 * fades the source out, swaps the clip once the volume reaches zero, and fades back in to
 * defVolume × track volume × multiplier. SetVolumeMultiplier applies a new level at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundtrackScript : MonoBehaviour
{
    [System.Serializable]
    public class Sound
    {
        public AudioClip Clip;
        public string Name = "New Sound";
        public float Volume = 1;
    }

    [System.Serializable]
    public class StageSoundtracks
    {
        public string name;
        public List<Sound> soundtracks = new List<Sound>();

        public Sound GetRandomSoundtrack ()
        {
            if (soundtracks.Count == 0)
            {
                return null;
            }

            // The integer Range excludes its upper bound, so the index always lies within the
            // list.
            return soundtracks[Random.Range(0, soundtracks.Count)];
        }
    }

    public static SoundtrackScript Instance;
    public AudioSource soundtrackAudioSource;
    
    float defVolume;

    public List<StageSoundtracks> stages;
    Dictionary<string, StageSoundtracks> stagesDict;

    public Sound soundToPlay;

    float volumeMultiplier = 1;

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

        // These lines also run on a duplicate that is about to be destroyed, because Destroy takes
        // effect later in the frame.
        defVolume = soundtrackAudioSource.volume;
        SetupStages();
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }

        foreach (SoundtrackScript sound in FindObjectsOfType(GetType()))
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
        if (soundToPlay != null)
        {
            soundtrackAudioSource.volume = defVolume * soundToPlay.Volume * volumeMultiplier;
        }
    }

    private void SetupStages ()
    {
        stagesDict = new Dictionary<string, StageSoundtracks>();

        foreach (var stage in stages)
        {
            // The first stage with a given name wins, and later duplicates are ignored.
            if (!stagesDict.ContainsKey(stage.name))
            {
                stagesDict.Add(stage.name, stage);
            }
        }
    }

    public void SetStage (string stageName)
    {
        if (stagesDict.ContainsKey(stageName))
        {
            Sound s = stagesDict[stageName].GetRandomSoundtrack();

            // Unknown stages, and stages with no tracks, leave the current track unchanged.
            if (s != null)
            {
                soundToPlay = s;
            }
        }
    }

    private void Update ()
    {
        if (!soundtrackAudioSource)
        {
            return;
        }

        // Fades out at 2 volume units per second (deltaTime / 0.5), so a source at volume 1 falls
        // silent in half a second.
        if (soundToPlay.Clip != soundtrackAudioSource.clip && soundtrackAudioSource.volume != 0)
        {
            soundtrackAudioSource.volume -= Time.deltaTime / .5f;
        }
        else if (soundtrackAudioSource.volume == 0 && volumeMultiplier != 0)
        {
            // Once the source is silent and the multiplier is not zero, the new clip starts and
            // the fade-in begins in the same frame.
            soundtrackAudioSource.Stop();
            soundtrackAudioSource.clip = soundToPlay.Clip;
            soundtrackAudioSource.Play();
            soundtrackAudioSource.volume += Time.deltaTime / .5f;
        }
        else if (soundtrackAudioSource.volume < defVolume * soundToPlay.Volume * volumeMultiplier && soundToPlay != null)
        {
            soundtrackAudioSource.volume += Time.deltaTime / .5f;

            // Clamps the volume to the target. Example: defVolume 0.8, track volume 0.5 and
            // multiplier 1 give a target of 0.4, reached in 0.2 seconds.
            if (soundtrackAudioSource.volume > defVolume * soundToPlay.Volume * volumeMultiplier)
            {
                soundtrackAudioSource.volume = defVolume * soundToPlay.Volume * volumeMultiplier;
            }
        }
    }
}
