/*
 * Keeps the scene's SoundsManager in a static Instance so other scripts can reach it; each method
 * only plays, stops or checks the one AudioSource it names.
 */
using UnityEngine;

/// <summary>
/// The game's sounds, one AudioSource each.
/// </summary>
public class SoundsManager : MonoBehaviour
{
    public static SoundsManager Instance { get; private set; }

    public AudioSource GoodWordSound;
    public AudioSource ValidSound;
    public AudioSource ClicSound;
    public AudioSource PurrSound;

    void Awake()
    {
        // Whichever instance wakes last replaces earlier ones; before any Awake, Instance is null.
        Instance = this;
    }

    public void PlayGoodWordSound()
    {
        GoodWordSound.Play();
    }

    public void PlayValidSound()
    {
        ValidSound.Play();
    }

    public void PlayClicSound()
    {
        ClicSound.Play();
    }

    public void PlayPurrSound()
    {
        PurrSound.Play();
    }

    public void StopPurrSound()
    {
        PurrSound.Stop();
    }

    public bool IsPurrPlaying()
    {
        return PurrSound.isPlaying;
    }
}
