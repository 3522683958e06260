/*
 * Hides a text panel for seven seconds and then restores it; calling DisableTextPanel again while
 * the panel is hidden restores it at once. The countdown uses unscaled time, so it keeps running
 * while the game is paused with a zero time scale. A panel that is already inactive is left alone.
 */
using UnityEngine;

public class TextUIDisabler : MonoBehaviour
{
    [SerializeField] private GameObject _textPanel;
    private float _timer = 7f;

    private bool _isPanelDisabled = false;
    private bool _oldTextPanelActiveState;

    private void Update()
    {
        if (_isPanelDisabled == true)
        {
            _timer -= Time.unscaledDeltaTime;

            if (_timer <= 0)
            {
                _textPanel.SetActive(_oldTextPanelActiveState);
                _isPanelDisabled = false;
                _timer = 7f;
            }
        }
    }

    public void DisableTextPanel()
    {
        if (_isPanelDisabled == true)
        {
            _textPanel.SetActive(_oldTextPanelActiveState);
            _isPanelDisabled = false;
            _timer = 7f;
            return;
        }

        if (_textPanel.activeSelf == false)
            return;

        // Only reached when the panel is active, so the saved state is always true.
        _oldTextPanelActiveState = _textPanel.activeSelf;
        _textPanel.SetActive(false);
        _isPanelDisabled = true;
        _timer = 7f;
    }


}
