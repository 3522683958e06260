/*
 * Drives one preventer or valve control. Lamps, on/off buttons and scenario triggers follow
 * _isOpen, and ChangeState toggles it after a travel delay of 10 s for a preventer or 3 s for a
 * valve. For a valve (_isPreventer false), a linked ValveState is kept in step and its buttons are
 * locked during travel. Every state update raises StateChanged and Event.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PreventerState : MonoBehaviour
{
    [SerializeField] private GameObject _lampOpen;
    [SerializeField] private GameObject _lampClose;
    [SerializeField] private Button _buttonOn;
    [SerializeField] private Button _buttonOff;

    [SerializeField] private bool _isOpen;

    [SerializeField] private ValveState _mnemoValve;
    [SerializeField] private bool _isPreventer = true;
    [SerializeField] private Scenario_Trigger _triggerOn;
    [SerializeField] private Scenario_Trigger _triggerOff;

    [SerializeField] private RadialController _pressurePug;
    [SerializeField] private RadialController _pressureManifold;

    /// <summary>
    /// Set by DisablePreventer and never cleared here. Once it is set, ChangeState does nothing.
    /// </summary>
    private bool _isPreventerDisabled;

    /// <summary>
    /// True during the travel delay, so EnableButtons cannot re-enable the buttons mid-move.
    /// </summary>
    private bool _isStateChanging;

    public event Action<MonoBehaviour> StateChanged;

    public MyEvent Event;
    public MyEvent PressureEvent;

    public bool IsOpen => _isOpen;

    public void DisablePreventer()
    {
        _isPreventerDisabled = true;
    }

    public void EnableButtons()
    {
        if (_isStateChanging) return;
        _buttonOn.interactable = !_isOpen;
        _buttonOff.interactable = _isOpen;
    }

    public void DisableButtons()
    {
        _buttonOff.interactable = false;
        _buttonOn.interactable = false;
    }

    public void ChangeState()
    {
        if (_isPreventerDisabled)
        {
            return;
        }
        // Each gauge is checked only if it is assigned. A reading of 0.5 or less blocks the change
        // without firing any event.
        if (_pressureManifold && _pressureManifold.currentValue <= 0.5f)
            return;
        if (_pressurePug && _pressurePug.currentValue <= 0.5f)
            return;
        // PressureEvent fires before the delay, as soon as the command is accepted.
        PressureEvent?.Invoke();
        if (!_isPreventer)
            _mnemoValve.EnableButtons(false);
        StartCoroutine(ChangeStateValve());
    }

    public void ChangeStateWithoutDelay()
    {
        // Flips at once, with no pressure checks and no delay. The linked valve is toggled only
        // when it disagrees, so both end up matching.
        _isOpen = !_isOpen;
        UpdateState();
        if (!_isPreventer)
        {
            if (_mnemoValve.IsOpen != _isOpen)
                _mnemoValve.ChangeStateRoot();
        }
    }

    private IEnumerator ChangeStateValve()
    {
        _isStateChanging = true;
        _buttonOn.interactable = false;
        _buttonOff.interactable = false;
        if (_isPreventer)
        {
            yield return new WaitForSeconds(10f);
            _isOpen = !_isOpen;
            UpdateState();
            _isStateChanging = false;
        }
        else
        {
            yield return new WaitForSeconds(3f);
            _isOpen = !_isOpen;
            UpdateState();
            // ChangeStateRoot is called unconditionally after the flip, and then the linked
            // valve's buttons are unlocked.
            _mnemoValve.ChangeStateRoot();
            _mnemoValve.EnableButtons(true);
            _isStateChanging = false;
        }
    }

    private void Start()
    {
        UpdateState();

        if (!_isPreventer)
        {
            if (_mnemoValve.IsOpen != _isOpen)
                _mnemoValve.ChangeStateRoot();
        }
    }

    private void UpdateState()
    {
        _lampOpen.SetActive(_isOpen);
        _lampClose.SetActive(!_isOpen);
        _buttonOn.interactable = !_isOpen;
        _buttonOff.interactable = _isOpen;
        // Exactly one trigger is on: _triggerOn while open, _triggerOff while closed.
        _triggerOn.on = _isOpen;
        _triggerOff.on = !_isOpen;
        StateChanged?.Invoke(this);
        Event?.Invoke();
    }
}
