/*
 * While IsCheck is set, each frame copies the pump logic's direct and indirect warning-sign flags
 * onto two scenario triggers, switching each on or off to match; with IsCheck false both triggers
 * keep their last state.
 */
using UnityEngine;

public class WaitSigns : MonoBehaviour
{
    [SerializeField] private Scenario_Trigger _directSignTrigger;
    [SerializeField] private Scenario_Trigger _indirectSignTrigger;
    [SerializeField] private PumpsLogic _pumpsLogic;
    public bool IsCheck { get; set; }
    private void Update()
    {
        if (!IsCheck) return;
        if (_pumpsLogic.IsIndirectSignDetected)
        {
            _indirectSignTrigger.On();
        }
        else
        {
            _indirectSignTrigger.Off();
        }

        if (_pumpsLogic.IsDirectSignDetected)
        {
            _directSignTrigger.On();
        }
        else
        {
            _directSignTrigger.Off();
        }
    }
}
