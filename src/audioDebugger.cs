/*
 * Plays three looping clips at once from AudioSources added at Start. Each frame it copies the
 * inspector's volume and pitch for each clip into its source, so they can be tuned while the game
 * runs.
 */
using System;
using UnityEngine;

public class audioDebugger : MonoBehaviour
{
    [Range(0, 1)]
    public float lowVol = 0;
    [Range(-5, 5)]
    public float lowPitch;
    public AudioClip lowClip;

    [Range(0, 1)]
    public float midVol = 0;
    [Range(-5, 5)]
    public float midPitch;
    public AudioClip midClip;

    [Range(0, 1)]
    public float highVol = 0;
    [Range(-5, 5)]
    public float highPitch;
    public AudioClip highClip;

    AudioSource low;
    AudioSource mid;
    AudioSource high;

    // Start is called before the first frame update
    void Start()
    {
        // Clips are assigned to the sources only here, so they must be set in the inspector before
        // Start runs.
        low = gameObject.AddComponent<AudioSource>();
        mid = gameObject.AddComponent<AudioSource>();
        high = gameObject.AddComponent<AudioSource>();

        low.clip = lowClip;
        mid.clip = midClip;
        high.clip = highClip;

        low.loop = true;
        mid.loop = true;
        high.loop = true;

        low.Play();
        mid.Play();
        high.Play();

    }

    // Update is called once per frame
    void Update()
    {
        // Copying the values every frame makes inspector changes take effect right away.
        low.pitch = lowPitch;
        low.volume = lowVol;
        mid.pitch = midPitch;
        mid.volume = midVol;
        high.pitch = highPitch;
        high.volume = highVol;
    }
}
