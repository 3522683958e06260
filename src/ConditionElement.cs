/*
 * Holds one integer start condition and writes it to a label. A throttle value gets a "Дроссель"
 * prefix. The close parameter shows the hard method when it is 0 and the soft method otherwise.
 * Any other value is shown as a plain number.
 */
using UnityEngine;
using UnityEngine.UI;


public class ConditionElement : MonoBehaviour
{
    [SerializeField] private Text _valueText;
    [SerializeField] private bool _isThrottle;
    [SerializeField] private bool _isCloseParameter;
    public int Value { get; private set; }
    public void SetValue(int value)
    {
        Value = value;
        if (_isThrottle)
            _valueText.text = "Дроссель " + value.ToString();
        else if (_isCloseParameter)
            _valueText.text = value == 0 ? "Жесткий метод" : "Мягкий метод";
        else
            _valueText.text = value.ToString();
    }
}
