/*
 * Shows a numeric menu value and forwards it through _event on every change. The display format is
 * chosen by _isInteger first, then _isTenth, and otherwise two decimals.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuValue : MonoBehaviour
{
    [SerializeField] private FloatEvent _event;
    [SerializeField] private float _value;
    [SerializeField] private Text _text;
    [SerializeField] private bool _isInteger;
    [SerializeField] private bool _isTenth;

    public string ValueText => _text.text;
    public float Value => _value;

    private void OnEnable()
    {
        _event?.Invoke(_value);
    }

    public void OnValueChanged(float newValue)
    {
        _value = newValue;
        if (_isInteger)
        {
            _text.text = Mathf.FloorToInt(_value).ToString("0");
        }
        else if (_isTenth && newValue <= 0)
        {
            // Tenths are cut toward zero: non-positive values round up and positive ones round
            // down. So 2.37 shows 2.3 and -2.37 shows -2.3.
            _text.text = (System.Math.Ceiling(_value * 10) / 10).ToString("0.#");
        }
        else if (_isTenth && newValue > 0)
        {
            _text.text = (System.Math.Floor(_value * 10) / 10).ToString("0.#");
        }
        else
        {
            _text.text = _value.ToString("0.00");
        }
        _event?.Invoke(_value);
    }

    private void Start()
    {
        OnValueChanged(_value);
    }

    /// <summary>
    /// Awake, OnEnable and Start each push the value, so on first activation _event fires three
    /// times with the same number.
    /// </summary>
    private void Awake()
    {
        OnValueChanged(_value);
    }
}
