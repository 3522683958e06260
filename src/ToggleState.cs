using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Two-state switch that shows one of two button objects and an optional lamp. ChangeState flips
/// the state and fires the inspector events, while setting IsOn only redraws. Both paths raise
/// StateChanged and set the two scenario triggers to opposite values.
/// </summary>
public class ToggleState : MonoBehaviour
{
    public event Action<bool, MonoBehaviour> StateChanged;
    
    [SerializeField] private GameObject _stateOn;
    [SerializeField] private GameObject _stateOff;
    [SerializeField] [HideInInspector] public GameObject _lamp;
    [SerializeField] private bool _isLampPresence = true;
    [SerializeField] private bool _isOn;
    [SerializeField] private Scenario_Trigger _triggerOn;
    [SerializeField] private Scenario_Trigger _triggerOff;
    public BoolEvent ChangedEvent;
    public MyEvent Event;

    /// <summary>
    /// The setter never fires ChangedEvent or Event; it only calls UpdateState.
    /// </summary>
    public bool IsOn
    {
        get => _isOn;
        set
        {
            _isOn = value;
            UpdateState();
        }
    }

    /// <summary>
    /// true enables both buttons and false locks them.
    /// </summary>
    public void DisableButtons(bool isEnabled)
    {
        _stateOn.GetComponent<Button>().interactable = isEnabled;
        _stateOff.GetComponent<Button>().interactable = isEnabled;
    }

    public bool IsLampPresence => _isLampPresence;

    /// <summary>
    /// The inspector events fire before the visuals update, so listeners see the new _isOn while
    /// the old objects are still shown.
    /// </summary>
    public void ChangeState()
    {
        _isOn = !_isOn;
        ChangedEvent?.Invoke(_isOn);
        Event?.Invoke();

        UpdateState();
    }

    private void Start()
    {
        UpdateState();
    }

    private void UpdateState()
    {
        // The lamp is touched only when _isLampPresence is true, so _lamp can stay unassigned when
        // there is no lamp.
        if (_isLampPresence)
        {
            _lamp.SetActive(_isOn);
        }
        _stateOn.SetActive(_isOn);
        _stateOff.SetActive(!_isOn);
        StateChanged?.Invoke(_isOn, this);
        _triggerOn.on = _isOn;
        _triggerOff.on = !_isOn;
    }
}
