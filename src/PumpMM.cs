/*
 * Models one mud pump's on/off state and stroke speed. Two toggles are mirrored into one on state,
 * and the rounded speed is written to every speed label. PumpsLogic is told to recompute after a
 * liner change, on switch-off, and on speed changes while running. A defective pump reports not
 * running and zero speed whatever its switch says.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PumpMM : MonoBehaviour
{
    [SerializeField] private int _pumpIndex;
    [SerializeField] private List<Text> _pumpSpeedTexts;
    [SerializeField] private ToggleState _toggle1;
    [SerializeField] private ToggleState _toggle2;

    [SerializeField] private PumpsLogic _pumpsLogic;

    public MyEvent _myEvent;
    public MyEvent _eventSupervisor;
    public bool IsPumpDefective { get; set; }

    private bool _isOn = false;
    private int _speed = 0;

    private Bushing _bushing;

    public int PumpIndex => _pumpIndex;
    public bool IsOn => _isOn && !IsPumpDefective;
    public bool IsOnForCheckList => IsOn;
    public int Speed => _isOn && !IsPumpDefective ? _speed : 0;

    public Bushing CurrentBushing => _bushing;

    public void SetBushing(Bushing bushing)
    {
        _bushing = bushing;
        _pumpsLogic.ChangeState();
    }

    public void ChangePumpState(int toggleIndex)
    {
        // The toggle that was used wins and is copied to the other, so both toggles always show
        // the same state.
        _isOn = toggleIndex == 1 ? _toggle1.IsOn : _toggle2.IsOn;

        if (toggleIndex == 1)
        {
            _isOn = _toggle1.IsOn;
            _toggle2.IsOn = _toggle1.IsOn;
        }
        else
        {
            _isOn = _toggle2.IsOn;
            _toggle1.IsOn = _toggle2.IsOn;
        }

        if (!_isOn)
        {
            foreach (var speedText in _pumpSpeedTexts)
            {
                speedText.text = 0.ToString();
            }
            _pumpsLogic.ChangeState();
        }
        // The stored speed is kept while the pump is off, so switching on again resumes at that
        // speed.
        ChangePumpSpeed(_speed);
        _myEvent?.Invoke();
        _eventSupervisor?.Invoke();
    }

    public void ChangePumpSpeed(float newSpeed)
    {
        // Mathf.RoundToInt rounds halves to even: 2.5 becomes 2 and 3.5 becomes 4. While the pump
        // is off, only the labels change; PumpsLogic and the supervisor event are not called.
        _speed = Mathf.RoundToInt(newSpeed);
        foreach (var speedText in _pumpSpeedTexts)
        {
            speedText.text = _speed.ToString();
        }
        if (!_isOn) return;
        _pumpsLogic.ChangeState();
        _eventSupervisor?.Invoke();
    }


    private void Awake()
    {
        // Every pump starts with the 160 liner, and PumpsLogic is notified at once, so _pumpsLogic
        // must be assigned before Awake.
        SetBushing(new Bushing(160, 0.291f, 240));
        ChangePumpSpeed(_speed);

        foreach (var speedText in _pumpSpeedTexts)
        {
            speedText.text = _speed.ToString();
        }
    }
}
