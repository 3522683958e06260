/*
 * On each Check call, mirrors the lamp object's own active flag onto the scenario trigger.
 */
using UnityEngine;

public class WinchWaiter : MonoBehaviour
{
    [SerializeField] private Scenario_Trigger _trigger;
    [SerializeField] private GameObject _lamp;
    public void Check()
    {
        if (_lamp.activeSelf)
        {
            _trigger.On();
        }
        else
        {
            _trigger.Off();
        }
    }
}
