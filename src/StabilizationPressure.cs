/*
 * Raises the pipe and annular gauge readings from zero to their targets in small steps, then keeps
 * them creeping upward. Init sets the pipe target before StartStabilization runs.
 * StartStabilization runs only once and fixes the annular target. The annular gauge is written
 * only while _valve2 is open. On reaching the target the coroutine calls SetNeededValues3 and
 * raises the completion flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Scenarios;

public class StabilizationPressure : MonoBehaviour
{
    [SerializeField] private PressureSensorAnalog _trub;
    [SerializeField] private PressureSensorAnalog _zatrub;
    [SerializeField] private PreventerState _valve2;
    [SerializeField] private PumpsLogic _pumpsLogic;

    private float _pressureTrubTarget;
    private float _pressureZatrubTarget;
    private float _deltaZatrub;
    private float _deltaTrub;
    private float _trubPressure;
    private float _zatrubPressure;
    private bool _isStabilizationStart;
    private bool _isStabilizationComplete;

    public bool IsStabilizationStart { get { return _isStabilizationStart; } }

    public bool IsStabilizationComplete { get { return _isStabilizationComplete; } }

    public void Init(int pressure)
    {
        _pressureTrubTarget = pressure;
        // This is the rise per minute. Each 2-second step adds a thirtieth of it, so a target of
        // 80 climbs 10 per minute and arrives after eight minutes. The annular side uses the same
        // rule, so both finish together.
        _deltaTrub = _pressureTrubTarget / 8f;
    }

    public void StartStabilization(float zatrubPressure)
    {
        if (_isStabilizationStart)
        {
            return;
        }
        _isStabilizationStart = true;
        _pressureZatrubTarget = zatrubPressure;
        _deltaZatrub = _pressureZatrubTarget / 8f;
        _trubPressure = 0;
        _zatrubPressure = 0;
        StartCoroutine(Stabilization());
    }

    private IEnumerator Stabilization()
    {
        var waiter = new WaitForSeconds(2f);
        do
        {
            yield return waiter;            
            _trubPressure += _deltaTrub / 30f;
            _zatrubPressure += _deltaZatrub / 30f;
            _trub.CurrentValue = _trubPressure;
            if (_valve2.IsOpen)
            {
                _zatrub.CurrentValue = _zatrubPressure;
            }
        } while (Mathf.Abs(_trubPressure - _pressureTrubTarget) >= 0.01f);

        // The loop stops when the pipe pressure is within 0.01 of its target, so both values are
        // set to their exact targets here. A zero target exits after one step.
        _trubPressure = _pressureTrubTarget;
        _zatrubPressure = _pressureZatrubTarget;
        _trub.CurrentValue = _trubPressure;
        if (_valve2.IsOpen)
        {
            _zatrub.CurrentValue = _zatrubPressure;
        }

        _pumpsLogic.SetNeededValues3();
        _isStabilizationComplete = true;
        // After three scaled minutes, both pressures rise by 1 per minute without end.
        yield return new WaitForSeconds(180);

        while (true)
        {
            yield return waiter;
            _trubPressure += 1f / 30f;
            _zatrubPressure += 1f / 30f;
            _trub.CurrentValue = _trubPressure;
            if (_valve2.IsOpen)
            {
                _zatrub.CurrentValue = _zatrubPressure;
            }
        }
    }
}
