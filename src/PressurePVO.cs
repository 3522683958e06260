/*
 * Animates a smooth dip on a preventer pressure gauge. DecreaseValue sets a target below the
 * reference reading, and one coroutine lerps the gauge down over 5 s, holds it for 2 s, then lerps
 * back to the reference over 3 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PressurePVO : MonoBehaviour
{
    [SerializeField] private RadialController _controller;

    private float _currentValue;
    public float CurrentValue => _currentValue;

    /// <summary>
    /// -1 means no dip is in progress.
    /// </summary>
    private float _neededValue = -1f;
    private Coroutine _changedCoroutine;

    public void UpdateValue()
    {
        _currentValue = _controller.currentValue;
    }

    private void Start()
    {
        _currentValue = _controller.currentValue;
    }

    public void DecreaseValue(float difference)
    {
        // A new request cancels the running dip, so the target is always the reference minus the
        // latest difference, never a sum. Example: reference 21 and difference 6 give 15. A result
        // below 0 is clamped to 0.
        if (_changedCoroutine != null)
        {
            StopCoroutine(_changedCoroutine);
            _changedCoroutine = null;
            _neededValue = -1f;
        }

        if (_neededValue < 0)
        {
            _neededValue = _currentValue;
        }
        _neededValue -= difference;
        if (_neededValue < 0)
        {
            _neededValue = 0f;
        }
        _changedCoroutine = StartCoroutine(Decrease(5f));
    }

    private IEnumerator Decrease(float time)
    {
        float timer = 0;
        WaitForFixedUpdate waiter = new WaitForFixedUpdate();
        do
        {
            timer += Time.deltaTime;
            // Both lerps run between fixed endpoints, not from the gauge's live reading. After a
            // fixed-update wait, Time.deltaTime is the fixed time step.
            _controller.SetValue(Mathf.Lerp(_currentValue, _neededValue, timer / time));
            yield return waiter;
        } while (timer < time);
        
        timer = 0;

        yield return new WaitForSeconds(2f);

        do
        {
            timer += Time.deltaTime;
            time = 3f;
            _controller.SetValue(Mathf.Lerp(_neededValue, _currentValue, timer / time));
            yield return waiter;
        } while (timer < time);

        timer = 0;
        _neededValue = -1f;
        _changedCoroutine = null;
    }
}
