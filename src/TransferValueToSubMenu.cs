using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Writes a number to a text label in one of three formats chosen by the inspector flags.
/// </summary>
public class TransferValueToSubMenu : MonoBehaviour
{
    private float _value;
    [SerializeField] private Text _text;
    [SerializeField] private bool _isInteger;
    [SerializeField] private bool _isTenth;

    /// <summary>
    /// Integer mode floors, so 3.9 shows 3 and -0.5 shows -1. Tenth mode cuts toward zero at one
    /// decimal: 2.37 shows 2.3, -2.37 shows -2.3, and 2.0 shows 2. Otherwise the label shows two
    /// decimals.
    /// </summary>
    public void OnValueChanged(float newValue)
    {
        _value = newValue;
        if (_isInteger)
        {
            _text.text = Mathf.FloorToInt(_value).ToString("0");
        }
        else
        {
            if (_isTenth && newValue <= 0)
            {
                _text.text = ((System.Math.Ceiling(_value * 10) / 10)).ToString("0.#");
                return;
            }
            if (_isTenth && newValue > 0)
            {
                _text.text = ((System.Math.Floor(_value * 10) / 10)).ToString("0.#");
                return;
            }
            _text.text = _value.ToString("0.00");
        }
    }
}
