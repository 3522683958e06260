/*
 * Simulates an accumulator pressure gauge. It drops in steps when a preventer, valve or pug is
 * operated, and a motor pumps it back up once it falls below 90% of a reference reading. The
 * reference is taken at Start and again on UpdateValue. Decrease lowers the gauge and, on crossing
 * the threshold, hands over to Update, which raises it until it meets the reference.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PressureBattery : MonoBehaviour
{
    [SerializeField] private RadialController _controller;
    [SerializeField] private AudioSource _audioMotor;
    
    private float _currentValue;
    public float CurrentValue => _currentValue;

    private float _minValue;

    /// <summary>
    /// True while the motor is recharging. Decrease requests are ignored until it turns false.
    /// </summary>
    private bool _isIncrease;
    private float _timer;

    private void Update()
    {
        if (!_isIncrease)
        {
            _timer = 0;
            return;
        }
        _timer += Time.deltaTime;
        // Raises the gauge one unit every 0.2 s. The timer restarts after each step and stays at 0
        // while idle.
        if (_timer >= 0.2f)
        {
            _controller.SetValue(_controller.currentValue + 1);
            _timer = 0;
        }
        if (System.Math.Abs(_controller.currentValue - _currentValue) < 0.01f)
        {
            _isIncrease = false;
            if (_audioMotor.isPlaying)
                _audioMotor.Stop();
        }
    }

    public void UpdateValue()
    {
        _currentValue = _controller.currentValue;
        _minValue = 0.9f * _currentValue;
    }

    private void Start()
    {
        _currentValue = _controller.currentValue;
        _minValue = 0.9f * _currentValue;
    }

    public void DecreaseValue(bool isPreventer)
    {
        if (_isIncrease)
            return;
        StartCoroutine(Decrease(isPreventer, false));
    }

    public void DecreasePug()
    {
        if (_isIncrease)
            return;
        StartCoroutine(Decrease(false, true));
    }

    private IEnumerator Decrease(bool isPreventer, bool isPug)
    {
        WaitForSeconds waiter = new WaitForSeconds(isPreventer ? 0.4f : 1f);
        // Preventer steps are 0.2*10*0.5 = 1 unit every 0.4 s, ten steps for 10 units. A plain
        // valve takes 1 unit per second for three steps, and the pug takes 1 unit every 0.35 s for
        // fifteen steps. The gauge never goes below 0.
        float neededValue = isPreventer ? 10f : 3f;
        if (isPug)
        {
            neededValue = 15f;
            waiter = new WaitForSeconds(0.35f);
        }
        float decreasedValue = 0;
        do
        {
            if (isPug)
            {
                decreasedValue += 1;
                _controller.SetValue(Mathf.Max(0, _controller.currentValue - 1));

            }
            else if (isPreventer)
            {
                decreasedValue += 0.2f * neededValue * 0.5f;
                _controller.SetValue(Mathf.Max(0, _controller.currentValue - 0.2f * neededValue * 0.5f));
            }
            else
            {
                decreasedValue += 1;
                _controller.SetValue(Mathf.Max(0, _controller.currentValue - 1));
            }
            yield return waiter;
            // Example: reference 100 gives a threshold of 90. One preventer cycle ends exactly at
            // 90, which is not below it, so the motor starts only when a later step reaches 89.
            if (_controller.currentValue < _minValue)
            {
                _isIncrease = true;
                if (!_audioMotor.isPlaying)
                    _audioMotor.Play();
                StopAllCoroutines();
            }
        } while (System.Math.Abs(decreasedValue - neededValue) >= 0.001);
    }
}
