/*
 * Clears the shared pause flag when the scene starts, so a fresh scene begins unpaused.
 */
using UnityEngine;

public class UnPauseStart : MonoBehaviour
{
    private void Start()
    {
        PauseApplication.IsApplicationPause = false;
    }
}
