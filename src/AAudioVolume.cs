/*
 * Sets the global audio listener volume to 0.2 when the flag is true and to full volume otherwise.
 */
using UnityEngine;

public class AAudioVolume : MonoBehaviour
{
    public void SetMasterVolume(bool mute)
    {
        if (mute == true)
        {
            AudioListener.volume = 0.2f;
        }
        else
        {
            AudioListener.volume = 1f;
        }
    }
}
