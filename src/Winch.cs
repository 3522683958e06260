/*
 * Simulates a winch height held between a minimum and a maximum. SetNewHigh clamps, displays and
 * broadcasts each value, while StartChangeState and StopChangeState run a coroutine that moves the
 * height in steps. Each update also lights a lamp when the height matches a target that follows
 * the change in well depth since Start. It shows a warning object at heights of 20 or more.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Winch : MonoBehaviour
{
    public FloatEvent _myEvent;
    [SerializeField] private Text _winchText;
    [SerializeField] private float _minHigh;
    [SerializeField] private float _maxHigh;
    [SerializeField] private float _currentHigh;

    [SerializeField] private MenuValue _wellDepth;
    [SerializeField] private GameObject _lamp;
    [SerializeField] private GameObject _bigHigh;

    private float _startWellDepth;
    private Coroutine _changeState;

    private float _upDownKf = 1f;

    public bool IsLampOn => _lamp.activeSelf;
    public float CurrentHigh => _currentHigh;

    /// <summary>
    /// Steps of 0.1 every 0.1 s move the height about one unit per second, upward for true and
    /// downward for false.
    /// </summary>
    public void StartChangeState(bool up)
    {
        _upDownKf = up ? 1 : -1;
        _changeState = StartCoroutine(ChangeState(0.1f));
    }

    public void StopChangeState()
    {
        StopCoroutine(_changeState);
    }

    private void Start()
    {
        // The depth read at start is the baseline for the lamp target.
        _startWellDepth = _wellDepth.Value;
        if (_myEvent == null) _myEvent = new FloatEvent();
        SetNewHigh(_currentHigh);
    }

    public void SetNewHigh(float newHigh)
    {
        if (newHigh > _maxHigh)
        {
            newHigh = _maxHigh;
        }
        else if (newHigh < _minHigh)
        {
            newHigh = _minHigh;
        }

        _currentHigh = newHigh;
        _winchText.text = _currentHigh.ToString("0.##");

        // The lamp target is 3 plus the depth drilled since Start; e.g. baseline 1000 and depth
        // 1002 give 5, so the lamp is lit for heights from 4.499 to 5.501.
        if ((Mathf.Abs(_currentHigh - (3f + _wellDepth.Value - _startWellDepth)) <= 0.501f))
        {
            _lamp.SetActive(true);
        }
        else
        {
            _lamp.SetActive(false);
        }

        if (_currentHigh >= 20f)
        {
            _bigHigh.SetActive(true);
        }
        else
        {
            _bigHigh.SetActive(false);
        }

        _myEvent?.Invoke(_currentHigh);
    }

    private IEnumerator ChangeState(float delay)
    {
        while (true)
        {
            var newHigh = _currentHigh + _upDownKf * delay;
            SetNewHigh(newHigh);
            yield return new WaitForSeconds(delay);
        }
    }
}
