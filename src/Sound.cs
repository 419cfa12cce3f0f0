/*
 * A named clip with a base volume, editable in the inspector.
 */
using UnityEngine;

[System.Serializable]
public class Sound
{
    public AudioClip Clip;
    public string Name = "New Sound";
    public float Volume = 1;
}
