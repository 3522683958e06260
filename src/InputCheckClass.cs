/*
 * Compares a number typed into the input field with _neededValue. It switches the scenario trigger
 * on when they match within _maxDiff and off otherwise.
 */
using Scenarios;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class InputCheckClass : MonoBehaviour
{
    [SerializeField] private InputField _input;
    [SerializeField] private float _neededValue;
    [SerializeField] private float _maxDiff = 0.001f;
    [SerializeField] private Scenario_Trigger _trigger;

    public Scenario_Trigger _Trigger => _trigger;

    public void SetNeededValue(float newValue)
    {
        _neededValue = newValue;
    }

    public void Check()
    {
        // Parses with the invariant culture, so the decimal separator is a dot, and empty text
        // throws before the trigger changes. The test is strict: needed 2.5 and input 2.5004
        // differ by 0.0004, which passes against 0.001.
        if (Mathf.Abs(float.Parse(_input.text, CultureInfo.InvariantCulture) - _neededValue) < _maxDiff)
        {
            Debug.Log("YES");
            _trigger.On();
            return;
        }
        Debug.Log("NO");
        _trigger.Off();
    }
}
