using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the local clock as HH:mm, refreshed once a second. On request, it hands the same string to
/// TimeInput as the target to check against.
/// </summary>
public class TimeScript : MonoBehaviour
{
    [SerializeField] private Text _text;
    [SerializeField] private TimeInput _input;
    
    private string _currentTime;
    private Coroutine _timeCoroutine;

    /// <summary>
    /// Passes the minute last displayed, which can lag the real clock by up to a second.
    /// </summary>
    public void SetTimeValue()
    {
        _input.SetNeededValue(_currentTime);
    }

    private void Start()
    {
        _timeCoroutine = StartCoroutine(Timer(1.0f));
    }

    private IEnumerator Timer(float delay)
    {
        WaitForSeconds waiter = new WaitForSeconds(delay);
        while (true)
        {
            _currentTime = System.DateTime.Now.ToString("HH:mm");
            _text.text = _currentTime;
            yield return waiter;
        }
    }
}
