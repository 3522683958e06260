/*
 * On each Check call, turns the scenario trigger on when axial load lies in the inclusive
 * inspector range, and off otherwise; with both bounds left at zero, only a load of exactly 0
 * passes.
 */
using UnityEngine;

public class WinchDriveWaiter : MonoBehaviour
{
    [SerializeField] private float _minValue;
    [SerializeField] private float _maxValue;

    [SerializeField] private Scenario_Trigger _trigger;
    [SerializeField] private MenuValue _axialLoad;

    public void Check()
    {
        if (_axialLoad.Value <= _maxValue && _axialLoad.Value >= _minValue)
        {
            _trigger.On();
        }
        else
        {
            _trigger.Off();
        }
    }
}
