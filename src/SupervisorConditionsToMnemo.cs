/*
 * Applies one StartConditionsSupervisor record to the panel when a scenario starts. Menu readouts
 * and radial gauges receive their start values, and the winch gets its height. Each preventer and
 * valve is switched instantly only where its current state differs from the record. The pump
 * bushings are set, and the pump logic starts its pressure build-up from the throttle index,
 * formation pressure, depth and volumes. The battery, PVO and manifold pressure displays are then
 * refreshed, and finally the panel buttons are disabled.
 */
using UnityEngine;
using Scenarios;

public class SupervisorConditionsToMnemo : MonoBehaviour
{
    [SerializeField] private MenuValue _wellDepth;
    [SerializeField] private MenuValue _fluidVolume;
    [SerializeField] private MenuValue _solutionDensity;
    [SerializeField] private MenuValue _weightOnHook;
    [SerializeField] private Winch _winchHeight;
    [SerializeField] private MenuValue _gasContent;
    [SerializeField] private RadialController _throttle1;
    [SerializeField] private RadialController _throttle2;
    [SerializeField] private PressureSensorAnalog _pipePressure;
    [SerializeField] private PressureSensorAnalog _annularPressure;
    [SerializeField] private RadialController _pugPressure;
    [SerializeField] private RadialController _manifoldPressure;
    [SerializeField] private RadialController _batteryPressure;
    [SerializeField] private RadialController _airPressure;
    [SerializeField] private PreventerState _pugPreventer;
    [SerializeField] private PreventerState _trubPreventer;
    [SerializeField] private PreventerState _gluhPreventer;
    [SerializeField] private PreventerState _valve1;
    [SerializeField] private PreventerState _valve2;
    [SerializeField] private MenuValue _pipePressureMenu;
    [SerializeField] private MenuValue _annularPressureMenu;
    [SerializeField] private PumpBushing _pump1Bushing;
    [SerializeField] private PumpBushing _pump2Bushing;
    [SerializeField] private PumpsLogicSupervisor _pumpsLogic;
    [SerializeField] private PressureBattery _pressureBattery;
    [SerializeField] private PressurePVO _pressurePvo;
    [SerializeField] private PressureManifold _pressureManifold;
    [SerializeField] private DisableAllButtons _buttonDisabler;

    /// <summary>
    /// Every serialized reference must be assigned; a missing one throws partway through and leaves
    /// the panel only partly set.
    /// </summary>
    public void SetConditionsToMnemo(StartConditionsSupervisor conditionsSupervisor)
    {
        _wellDepth.OnValueChanged(conditionsSupervisor._wellDepth);
        _fluidVolume.OnValueChanged(conditionsSupervisor._liquidVolume);
        _solutionDensity.OnValueChanged(conditionsSupervisor._fluidDensity);
        _weightOnHook.OnValueChanged(conditionsSupervisor._weightOnHook);
        _winchHeight.SetNewHigh(conditionsSupervisor._winchHeight);
        _gasContent.OnValueChanged(conditionsSupervisor._gasContent);
        _throttle1.SetValue(conditionsSupervisor._throttle1Degree);
        _throttle2.SetValue(conditionsSupervisor._throttle2Degree);
        
        // Pipe and annular pressure go both to the analog sensor and to the menu value, so both
        // show the same start figure.
        _pipePressure.CurrentValue = conditionsSupervisor._pipePressure;
        _pipePressureMenu.OnValueChanged(conditionsSupervisor._pipePressure);
        _annularPressure.CurrentValue = conditionsSupervisor._annularPressure;
        _annularPressureMenu.OnValueChanged(conditionsSupervisor._annularPressure);
        _pugPressure.SetValue(conditionsSupervisor._pugPressure);
        _manifoldPressure.SetValue(conditionsSupervisor._manifoldPressure);
        _batteryPressure.SetValue(conditionsSupervisor._batteryPressure);
        _airPressure.SetValue(conditionsSupervisor._airPressure);

        // ChangeStateWithoutDelay flips the state, so it is called only on a mismatch; calling it
        // unconditionally would invert states that are already correct.
        if (_pugPreventer.IsOpen != conditionsSupervisor._pugState)
        {
            _pugPreventer.ChangeStateWithoutDelay();
        }
        if (_trubPreventer.IsOpen !=conditionsSupervisor._ppgTrubState)
        {
            _trubPreventer.ChangeStateWithoutDelay();
        }
        if (_gluhPreventer.IsOpen != conditionsSupervisor._ppgGluhState)
        {
            _gluhPreventer.ChangeStateWithoutDelay();
        }
        if (_valve1.IsOpen != conditionsSupervisor._valve1State)
        {
            _valve1.ChangeStateWithoutDelay();
        }
        if (_valve2.IsOpen != conditionsSupervisor._valve2State)
        {
            _valve2.ChangeStateWithoutDelay();
        }
        
        // The bushing values are cast to int before they are handed over.
        _pump1Bushing.SetBushingSupervisor((int)conditionsSupervisor._pump1Bushing);
        _pump2Bushing.SetBushingSupervisor((int)conditionsSupervisor._pump2Bushing);

        // Subtracts one from the record's throttle number: throttle 1 becomes index 0.
        _pumpsLogic.StartPressureIncrement((int) conditionsSupervisor._throttle - 1, conditionsSupervisor._plastPressure,
            conditionsSupervisor._wellDepth, conditionsSupervisor.V_pov, conditionsSupervisor.V_BK, conditionsSupervisor.V_KP);
        
        // Runs after all the values above have been applied.
        _pressureBattery.UpdateValue();
        _pressurePvo.UpdateValue();
        _pressureManifold.UpdateValue();

        _buttonDisabler.DisableButtons();
    }
}
