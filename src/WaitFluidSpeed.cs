using UnityEngine;

/// <summary>
/// While Check is true, compares the outgoing fluid speed with 0.5 every frame. Above it, _trigger
/// goes on and _triggerZero off; otherwise the reverse, so exactly 0.5 counts as stopped. While
/// Check is false, both triggers keep their last state.
/// </summary>
public class WaitFluidSpeed : MonoBehaviour
{
    [SerializeField] private Scenario_Trigger _trigger;
    [SerializeField] private Scenario_Trigger _triggerZero;
    [SerializeField] private MenuValue _fluidSpeedOut;

    public bool Check { get; set; }

    public void Update()
    {
        if (!Check)
        {
            return;
        }
        
        if (_fluidSpeedOut.Value > 0.5f)
        {
            _trigger.On();
            _triggerZero.Off();
        }
        else
        {
            _trigger.Off();
            _triggerZero.On();
        }
    }
}
