/*
 * Closes the report screen in one of two ways: in xAPI mode it quits the application, otherwise it
 * clears the shared pause flag and reloads the current scene.
 */
using UnityEngine;

public class CloseReport : MonoBehaviour
{
    [SerializeField] private bool _isXapi;

    public void Close()
    {
        if (_isXapi == true)
            Exit();
        else
            Reload();
    }

    private void Exit()
    {
        Application.Quit();
    }

    private void Reload()
    {
        // The static flag keeps its value across a scene load, so it has to be cleared before the
        // reload.
        PauseApplication.IsApplicationPause = false;
        Application.LoadLevel(Application.loadedLevel);
    }
}
