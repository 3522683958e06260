/*
 * Checks the valve line-up when a pump is started or stopped and scores the result on a checklist.
 * CheckPumpBeforeStart has two rule sets. Supervisor mode writes to SupervisorCheckList and reads
 * ConditionsSupervisor.Throttle. Trainee mode writes per-pump scores to DrillingCheckList and
 * reads Conditions.Throttle. A correct line-up raises _successfulEvent and locks every listed
 * valve; a wrong one raises _unsuccessfulEvent and marks the checklist.
 */
using System.Collections.Generic;
using UnityEngine;

public class PumpStartChecker : MonoBehaviour
{
    [SerializeField] private List<ValveState> _valves;
    [SerializeField] private List<ValveState> _valvesManifold;
    [SerializeField] private List<ValveState> _throttle1Valves;
    [SerializeField] private List<ValveState> _throttle2Valves;

    [SerializeField] private RotorMM _rotor;
    [SerializeField] private GameObject _errorRotor;

    [SerializeField] private DrillingCheckList _checkList;
    [SerializeField] private SupervisorCheckList _checkListSupervisor;
    [SerializeField] private int _pumpIndex;

    [SerializeField] private Conditions _conditions;
    [SerializeField] private ConditionsSupervisor _conditionsSupervisor;

    [SerializeField] private PreventerState _valve2;
    [SerializeField] private GameObject _errorValve;

    public bool IsSupervisor { get; set; }

    /// <summary>
    /// Set on the first wrong discharge line-up and never cleared here. After that, correct starts
    /// still succeed but no longer score the discharge point.
    /// </summary>
    private bool _isStartFailed = false;

    public MyEvent _successfulEvent;
    public MyEvent _unsuccessfulEvent;

    public void CheckPumpBeforeStart()
    {
        bool discharge;
        bool manifold;

        if (IsSupervisor)
        {
            bool supDischarge = true;
            bool supManifold = true;
            // Supervisor discharge rule: every valve must be open except the one at index 4, which
            // must be closed. With fewer than five valves, no closed valve is required.
            for (int i = 0; i < _valves.Count; i++)
            {
                if (i != 4)
                {
                    if (!_valves[i].IsOpen)
                    {
                        supDischarge = false;
                    }
                }
                else
                {
                    if (_valves[i].IsOpen)
                    {
                        supDischarge = false;
                    }
                }
            }
            foreach (var valve in _valvesManifold)
            {
                if (!valve.IsOpen)
                {
                    supManifold = false;
                }
            }
            // Throttle 0 needs all throttle1 valves open and all throttle2 valves closed; any
            // other value needs the reverse. Example: Throttle 0 with throttle1 open, throttle2
            // closed and every manifold valve open leaves supManifold true.
            if (_conditionsSupervisor.Throttle == 0)
            {
                foreach (var valve in _throttle1Valves)
                {
                    if (!valve.IsOpen)
                    {
                        supManifold= false;
                    }
                }
                foreach (var valve in _throttle2Valves)
                {
                    if (valve.IsOpen)
                    {
                        supManifold = false;
                    }
                }
            }
            else
            {
                foreach (var valve in _throttle2Valves)
                {
                    if (!valve.IsOpen)
                    {
                        supManifold = false;
                    }
                }
                foreach (var valve in _throttle1Valves)
                {
                    if (valve.IsOpen)
                    {
                        supManifold = false;
                    }
                }
            }

            if (supDischarge)
            {
                if (!_isStartFailed)
                {
                    _checkListSupervisor.DischargeLineValves = 1;
                }
                // Discharge right but manifold wrong: the manifold score becomes 0 and failure is
                // raised. _isStartFailed is not set, so the discharge point already given stays.
                if (!supManifold)
                {
                    _checkListSupervisor.ManifoldLineValves = 0;
                    _checkListSupervisor.IsManifoldLineChecked = true;
                    _unsuccessfulEvent?.Invoke();
                    return;
                }
                else
                {
                    // Line-up right but _valve2 still closed: only the error object is shown. No
                    // event fires and the valves stay unlocked, so a retry is possible.
                    if (!_valve2.IsOpen)
                    {
                        _errorValve.SetActive(true);
                        _checkListSupervisor.IsManifoldLineChecked = true;
                        return;
                    }
                    else
                    {
                        _checkListSupervisor.IsManifoldLineChecked = true;
                        _successfulEvent?.Invoke();
                        DisableValves();
                        return;
                    }
                }
            }
            else
            {
                // Discharge wrong: the manifold score is zeroed only if that line is also wrong,
                // and the supervisor discharge score becomes -1.
                if (!supManifold)
                {
                    _checkListSupervisor.ManifoldLineValves = 0;
                }
                _checkListSupervisor.IsManifoldLineChecked = true;
                _isStartFailed = true;
                _unsuccessfulEvent?.Invoke();
                _checkListSupervisor.DischargeLineValves = -1;
                return;
            }
        }

        // Trainee rules are looser: every discharge and manifold valve must be open. Only the
        // selected throttle line is checked, throttle1 when Throttle is 1 and throttle2 otherwise,
        // and the other line may be in any state.
        discharge = true;
        manifold = true;
        foreach (var valve in _valves)
        {
            if (!valve.IsOpen)
            {
                discharge = false;
            }
        }
        foreach (var valve in _valvesManifold)
        {
            if (!valve.IsOpen)
            {
                manifold = false;
            }
        }
        if (_conditions.Throttle == 1)
        {
            foreach (var valve in _throttle1Valves)
            {
                if (!valve.IsOpen)
                {
                    manifold = false;
                }
            }
        }
        else
        {
            foreach (var valve in _throttle2Valves)
            {
                if (!valve.IsOpen)
                {
                    manifold = false;
                }
            }
        }

        if (discharge)
        {
            // The discharge score goes to the field for this pump: _pumpIndex 1 writes
            // DischargeLine1, any other value writes DischargeLine2.
            if (!_isStartFailed)
            {
                if (_pumpIndex == 1)
                {
                    _checkList.DischargeLine1 = 1;
                }
                else
                {
                    _checkList.DischargeLine2 = 1;
                }
            }
            if (!manifold)
            {
                _checkList.ManifoldLine = 0;
                _unsuccessfulEvent?.Invoke();
                _checkList.IsManifoldLineChecked = true;
                return;
            }
            _checkList.IsManifoldLineChecked = true;
            _successfulEvent?.Invoke();
            // Only a full trainee success asks the checklist to evaluate drilling preparation.
            _checkList.CheckPreparingDrilling();
            DisableValves();
        }
        else
        {
            // Discharge wrong: this pump's score becomes -1, and the manifold score is zeroed only
            // if that line is wrong too.
            if (!manifold)
            {
                _checkList.ManifoldLine = 0;
            }
            _isStartFailed = true;
            _unsuccessfulEvent?.Invoke();
            if (_pumpIndex == 1)
            {
                _checkList.DischargeLine1 = -1;
            }
            else
            {
                _checkList.DischargeLine2 = -1;
            }
            _checkList.IsManifoldLineChecked = true;
        }
    }

    /// <summary>
    /// In trainee mode, stopping is refused while the rotor is on: the rotor error is shown and no
    /// event fires. Supervisor mode always allows the stop.
    /// </summary>
    public void CheckPumpBeforeStop()
    {
        if (IsSupervisor)
        {
            _successfulEvent?.Invoke();
            return;
        }
        if (_rotor.IsOn)
        {
            _errorRotor.SetActive(true);
            return;
        }
        _successfulEvent?.Invoke();
    }

    /// <summary>
    /// Locks all four valve groups after a successful start, so the line-up can no longer change.
    /// </summary>
    private void DisableValves()
    {
        foreach (var valve in _valves)
        {
            valve.DisableButtons();
        }
        foreach (var valve in _valvesManifold)
        {
            valve.DisableButtons();
        }
        foreach (var valve in _throttle1Valves)
        {
            valve.DisableButtons();
        }
        foreach (var valve in _throttle2Valves)
        {
            valve.DisableButtons();
        }
    }
}
