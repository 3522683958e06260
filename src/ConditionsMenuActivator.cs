/*
 * Opens the supervisor conditions panel when IsSupervisorMode is set, and otherwise the drilling
 * one. ConditionsSupervisor sets that flag when it fills its panel.
 */
using UnityEngine;

public class ConditionsMenuActivator : MonoBehaviour
{
    [SerializeField] private GameObject _conditionsDrilling;
    [SerializeField] private GameObject _conditionsSupervisor;

    public bool IsSupervisorMode { get; set; }

    public void ActivateMenu()
    {
        if (IsSupervisorMode)
        {
            _conditionsSupervisor.SetActive(true);
        }
        else
        {
            _conditionsDrilling.SetActive(true);
        }
    }
}
