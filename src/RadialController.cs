/*
 * Drives a UI dial. Holding a button turns it at a steady rate between two angle limits, or a
 * value can be set directly. Each turn maps the angle back to a value shown on an arrow label and
 * on a percent label. The angle is the only state kept, and the value is always derived from it:
 * _maxAngle gives minValue and _minAngle gives maxValue. A battery mode uses its own fixed 0 to
 * -247 degree range, mapped to 0–230.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class RadialController : MonoBehaviour
{
    public FloatEvent _event;
    [SerializeField] private Transform _controllerTransform;
    [SerializeField] private Text _text;
    [SerializeField] private float _minAngle;
    [SerializeField] private float _maxAngle;
    [SerializeField] private float _currentAngle;
    [SerializeField] private float _multiplyRatio = 70f;
    [SerializeField] private float minValue;
    [SerializeField] private float maxValue;
    [SerializeField] private RectTransform arrow;
    [SerializeField] private TMP_Text _tmp;
    [SerializeField] private bool _isBattery;
    [SerializeField] private bool _isInt = true;
    public MyEvent _myEvent;
    private bool _isStartCalled;

    public event Action<float, MonoBehaviour> ValueChanged;

    private Coroutine _rotateCoroutine;
    private float _angleDifference;

    public float currentValue
    {
        // Example without battery mode: with limits -135 and 135 and a range of 0–100, angle 0
        // gives |0-135|/270 = 0.5, so 50. Lerp clamps its factor, so the result never leaves the
        // range.
        get { return _isBattery ? Mathf.RoundToInt(Mathf.Lerp(0, 230, Mathf.Abs(_currentAngle)/247)) : Mathf.RoundToInt(Mathf.Lerp(minValue, maxValue, Mathf.Abs(_currentAngle - _maxAngle) / Mathf.Abs(_maxAngle - _minAngle))); }
    }

    public void Rotate(bool isIncrease)
    {
        StopRotate();
        _rotateCoroutine = StartCoroutine(RotateController(isIncrease));
    }

    public void StopRotate()
    {
        if (_rotateCoroutine != null)
        {
            StopCoroutine(_rotateCoroutine);
            _rotateCoroutine = null;
        }
    }
    private void Start()
    {
        _angleDifference = Mathf.Abs(_maxAngle - _minAngle);
        SetRotation(_currentAngle);
        _isStartCalled = true;
    }
    private IEnumerator RotateController(bool isIncrease)
    {
        int direction = isIncrease ? 1 : -1;
        while (true)
        {
            // Unscaled time keeps the turn rate near _multiplyRatio degrees per real second
            // whatever the game speed, and the angle a number while paused (timeScale 0). The loop
            // clamps at either limit and ends there.
            _currentAngle += direction * Time.unscaledDeltaTime * _multiplyRatio;

            if (_currentAngle >= _maxAngle)
            {
                _currentAngle = _maxAngle;
                SetRotation(_currentAngle);
                break;
            }
            if (_currentAngle <= _minAngle)
            {
                _currentAngle = _minAngle;
                SetRotation(_currentAngle);
                break;
            }
            SetRotation(_currentAngle);
            yield return new WaitForFixedUpdate();
        }
        yield return null;
    }

    public void SetValue(float value)
    {
        _currentAngle = Mathf.Lerp(_maxAngle, _minAngle, Mathf.Abs(value - minValue) / Mathf.Abs(maxValue - minValue));
        if (_isBattery)
        {
            // Battery mode replaces the general mapping: a value of 115 gives Lerp(0, -247, 0.5) =
            // -123.5 degrees.
            _currentAngle = Mathf.Lerp(0, -247, value / 230);
        }
        SetRotation(_currentAngle);
    }
    private void SetRotation(float angle)
    {
        _controllerTransform.localRotation = Quaternion.Euler(0, 0, angle);
        if (arrow)
        {
            arrow.localRotation = Quaternion.Euler(0, 0, angle);
            float value = Mathf.Lerp(minValue, maxValue, Mathf.Abs(_currentAngle - _maxAngle) / Mathf.Abs(_maxAngle - _minAngle));
            if (_isBattery)
            {
                value = Mathf.Lerp(0, 230, Mathf.Abs(_currentAngle) / 247);
            }

            if (_isInt)
            {
                _tmp.text = Mathf.RoundToInt(value).ToString("0.#");
            }
            else
            {
                _tmp.text = value.ToString("0.#");
            }
        }

        // Shows the percent of full travel from _maxAngle, as the value runs from minValue;
        // _angleDifference is only set in Start.
        if (_text) _text.text = Mathf.RoundToInt(Mathf.Abs(_currentAngle - _maxAngle) * 100 / _angleDifference).ToString();
        _event?.Invoke(currentValue);
        ValueChanged?.Invoke(_currentAngle, this);
        // This is skipped during Start's initial placement, because the flag is raised after that
        // call.
        if (_isStartCalled)
        {
            _myEvent?.Invoke();
        }
    }
}
