/*
 * On each Check call, turns the sibling scenario trigger on when the radial controller's current
 * value lies in the inclusive range from min to max, and off otherwise.
 */
using UnityEngine;

[RequireComponent(typeof(Scenario_Trigger))]
public class WaitValueRadial : MonoBehaviour
{
    [SerializeField] private float _minValue;

    /// <summary>
    /// Write-only setters let other code move the bounds at runtime.
    /// </summary>
    public float MinValue { set => _minValue = value; }
    public float MaxValue { set => _maxValue = value; }

    /// <summary>
    /// Defaults to float.MaxValue, so until a maximum is set only the lower bound limits the check.
    /// </summary>
    [SerializeField] private float _maxValue = float.MaxValue;
    [SerializeField] private RadialController _controller;
    private Scenario_Trigger _trigger;

    public void Check()
    {
        if (_minValue <= _controller.currentValue && _controller.currentValue <= _maxValue)
        {
            _trigger.On();
        }
        else
        {
            _trigger.Off();
        }
    }

    private void Start()
    {
        _trigger = GetComponent<Scenario_Trigger>();
    }
}
