/*
 * Plays the AudioSource on its own GameObject, fetched in Start; Type is the key SoundManager
 * uses.
 */
using UnityEngine;

public class Sound : MonoBehaviour
{
    [SerializeField]
    private SoundType type;

    private AudioSource source;

    public SoundType Type => type;

    public void Play()
    {
        source.Play();
    }

    private void Start()
    {
        source = GetComponent<AudioSource>();
    }

    private void Update()
    {
    }
}
