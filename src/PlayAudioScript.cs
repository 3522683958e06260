/*
 * Plays the given clip on one audio source, stopping any clip already playing first; a null clip
 * is ignored and leaves current playback running.
 */
using UnityEngine;

public class PlayAudioScript : MonoBehaviour
{
    [SerializeField] private AudioSource _audioSource;

    public void PlayAudio(AudioClip clip)
    {
        if (clip == null)
            return;

        if (_audioSource.isPlaying)            
            _audioSource.Stop();

        _audioSource.clip = clip;
        _audioSource.Play();
    }
}
