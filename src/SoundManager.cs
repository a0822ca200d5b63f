/*
 * Maps each child's Sound by its Type in Start and plays by type. Settings.Mute is read once
 * there, and a repeated Type makes Dictionary.Add throw.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    private Dictionary<SoundType, Sound> sounds;

    private bool mute;

    public void Play(SoundType type)
    {
        if (!mute)
        {
            sounds[type].Play();
        }
    }

    private void Start()
    {
        mute = Settings.Mute;

        sounds = new Dictionary<SoundType, Sound>();
        foreach (Transform item in transform)
        {
            var sound = item.GetComponent<Sound>();
            sounds.Add(sound.Type, sound);
        }
    }
}
