using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Locks every managed valve and puts it into a fixed state. General valves take the matching entry
/// from _valvesStates, so that list must be at least as long as _valves. All valves on both
/// throttle lines are closed.
/// </summary>
public class SupervisorValvesStateSetter : MonoBehaviour
{
    [SerializeField] private List<ValveState> _valves;
    [SerializeField] private List<bool> _valvesStates;
    [SerializeField] private List<ValveState> _valvesThrottle1;
    [SerializeField] private List<ValveState> _valvesThrottle2;
    
    public void SetValvesStates(bool isFirstThrottle)
    {
        for (int i = 0; i < _valves.Count; i++)
        {
            _valves[i].DisableButtons();
            _valves[i].SetState(_valvesStates[i]);
        }

        foreach (var valve in _valvesThrottle1)
        {
            valve.DisableButtons();
            valve.SetState(false);
        }

        foreach (var valve in _valvesThrottle2)
        {
            valve.DisableButtons();
            valve.SetState(false);
        }
    }
}
