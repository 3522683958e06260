/*
 * Float variant for supervisor conditions. Throttle values are prefixed and rounded to a whole
 * number, and other values show up to two decimals, so 3.456 displays "3.46" and 1.2 displays
 * "1.2".
 */
using UnityEngine;
using UnityEngine.UI;


public class ConditionElementSupervisor : MonoBehaviour
{
    [SerializeField] private Text _valueText;
    [SerializeField] private bool _isThrottle;
    public float Value { get; private set; }
    public void SetValue(float value)
    {
        Value = value;
        if (_isThrottle)
            _valueText.text = "Дроссель " + value.ToString("0");
        else
            _valueText.text = value.ToString("0.##");
    }
}
