/*
 * While IsCheck is set, each frame turns the scenario trigger on or off to match whether pressure
 * stabilization reports complete; otherwise the trigger keeps its last state.
 */
using UnityEngine;

public class WaitStabilization : MonoBehaviour
{
    [SerializeField] private Scenario_Trigger _trigger;
    [SerializeField] private StabilizationPressure _stabilization;
    public bool IsCheck { get; set; }
    private void Update()
    {
        if (!IsCheck) return;

        if (_stabilization.IsStabilizationComplete)
        {
            _trigger.On();
        }
        else
        {
            _trigger.Off();
        }
    }
}
