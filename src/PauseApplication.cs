/*
 * Freezes and restores game time. The previous time scale is saved so that Resume restores
 * whatever speed was running, and the state is mirrored in a static flag that other components
 * read. One pair of methods shows and hides the pause panel; the other pair disables and
 * re-enables the pause button instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseApplication : MonoBehaviour
{
    [SerializeField] private GameObject _pausePanel;
    [SerializeField] private Button _pauseButton;

    public static bool IsApplicationPause = false;
    private float _oldTimeScale;

    public void Pause()
    {
        _pausePanel.SetActive(true);
        // Pause and Resume must alternate: a second Pause in a row would save the already-zero
        // scale as the one to restore.
        _oldTimeScale = Time.timeScale;
        Time.timeScale = 0;
        IsApplicationPause = true;
    }

    public void Resume()
    {
        _pausePanel.SetActive(false);
        Time.timeScale = _oldTimeScale;
        IsApplicationPause = false;
    }

    public void PauseWithoutPanel()
    {
        _pauseButton.interactable = false;
        _oldTimeScale = Time.timeScale;
        Time.timeScale = 0;
        IsApplicationPause = true;
    }

    public void ResumeWithoutPanel()
    {
        _pauseButton.interactable = true;
        Time.timeScale = _oldTimeScale;
        IsApplicationPause = false;
    }
}
