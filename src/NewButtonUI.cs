/*
 * Turns left-button presses and releases on a UI object into serialized down and up events and
 * tracks whether a press is in progress. While the component is disabled, presses and releases are
 * ignored. Disabling it, or calling MouseUp, during a press fires the up event once, so listeners
 * are not left in the pressed state.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class NewButtonUI : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField] private UnityEvent _onMouseDown;
    [SerializeField] private UnityEvent _onMouseUp;
    [SerializeField] private bool _enabled = true;
    private bool _isMouseDown = false;

    public void OnPointerDown(PointerEventData eventData)
    {
        // Other mouse buttons and the disabled state exit here, so no down event fires and no
        // press is recorded.
        if (eventData.button != PointerEventData.InputButton.Left || _enabled == false)
            return;

        _onMouseDown?.Invoke();
        _isMouseDown = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left || _enabled == false || _isMouseDown == false)
            return;

        _onMouseUp?.Invoke();
        _isMouseDown = false;
    }

    public void SetEnabled(bool isEnabled)
    {
        // Enabling also runs the check below, but when no press is in progress nothing is fired.
        _enabled = isEnabled;
        if (_isMouseDown == true)
        {
            _isMouseDown = false;
            _onMouseUp?.Invoke();
        }
    }

    public void MouseUp()
    {
        if (_isMouseDown == true)
        {
            _isMouseDown = false;
            _onMouseUp?.Invoke();
        }
    }
}
