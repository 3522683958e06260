/*
 * Plays a temporary dip on a manifold pressure gauge. It lowers the reading in steps, holds it,
 * then raises it back without ever exceeding the reference captured at Start or by UpdateValue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PressureManifold : MonoBehaviour
{
    [SerializeField] private RadialController _controller;

    private float _currentValue;
    public float CurrentValue => _currentValue;

    public void UpdateValue()
    {
        _currentValue = _controller.currentValue;
    }

    private void Start()
    {
        _currentValue = _controller.currentValue;
    }

    public void DecreaseValue(bool isPreventer)
    {
        StartCoroutine(Decrease(isPreventer));        
    }

    private IEnumerator Decrease(bool isPreventer)
    {
        // For a preventer: ten 1-unit steps 0.4 s apart, then a 2 s hold. Otherwise: three 1-unit
        // steps 1 s apart, then a 1 s hold. Each step stops at 0.
        WaitForSeconds waiter = new WaitForSeconds(isPreventer ? 0.4f : 1f);
        float neededValue = isPreventer ? 10f : 3f;
        float decreasedValue = 0;
        do
        {
            if (isPreventer)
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
        } while (System.Math.Abs(decreasedValue - neededValue) >= 0.001);

        yield return new WaitForSeconds(isPreventer ? 2 : 1);

        // The rise repeats the same number of steps, each capped at the reference. Example:
        // reference 5 with a preventer drops to 0 after five steps and stays there for five more.
        // It then climbs back and is held at 5.
        StartCoroutine(Increase(isPreventer));
    }

    private IEnumerator Increase(bool isPreventer)
    {
        WaitForSeconds waiter = new WaitForSeconds(isPreventer ? 0.4f : 1f);
        float neededValue = isPreventer ? 10f : 3f;
        
        float increasedValue = 0;
        do
        {
            if (isPreventer)
            {
                increasedValue += 0.2f * neededValue * 0.5f;
                _controller.SetValue(Mathf.Min(_currentValue, _controller.currentValue + 0.2f * neededValue * 0.5f));
            }
            else
            {
                increasedValue += 1;
                _controller.SetValue(Mathf.Min(_currentValue, _controller.currentValue + 1));
            }
            yield return waiter;
        } while (System.Math.Abs(increasedValue - neededValue) >= 0.001);
    }
}
