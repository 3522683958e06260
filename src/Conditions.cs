/*
 * Displays the drilling start conditions taken from ConditionsDrillingCheckList and exposes the
 * displayed numbers as read-only integers. SetStartConditions pushes each field into its
 * ConditionElement and also hands the fluid density to _fluidDensityMenu. It then activates this
 * object, so the panel appears already filled.
 */
using UnityEngine;

public class Conditions : MonoBehaviour
{
    [SerializeField] private ConditionElement _axialLoad;
    [SerializeField] private ConditionElement _rotationSpeed;
    [SerializeField] private ConditionElement _fluidDensity;
    [SerializeField] private ConditionElement _throttle;
    [SerializeField] private ConditionElement _pump1Bushing;
    [SerializeField] private ConditionElement _pump2Bushing;
    [SerializeField] private ConditionElement _pump1Speed;
    [SerializeField] private ConditionElement _pump2Speed;
    [SerializeField] private ConditionElement _closeParameter;
    [SerializeField] private ConditionElement _throttleDegree;

    [SerializeField] private MenuValue _fluidDensityMenu;
    /// <summary>
    /// Each property reads back what its element last displayed, so it returns 0 until
    /// SetStartConditions runs.
    /// </summary>
    public int AxialLoad => _axialLoad.Value;
    public int RotationSpeed => _rotationSpeed.Value;
    public int FluidDensity => _fluidDensity.Value;
    public int Throttle => _throttle.Value;
    public int Pump1Bushing => _pump1Bushing.Value;
    public int Pump2Bushing => _pump2Bushing.Value;
    public int Pump1Speed => _pump1Speed.Value;
    public int Pump2Speed => _pump2Speed.Value;
    public int CloseParameter => _closeParameter.Value;
    public int ThrottleDegree => _throttleDegree.Value;
    public void SetStartConditions(ConditionsDrillingCheckList conditionsDrilling)
    {
        _axialLoad.SetValue(conditionsDrilling._axialLoad);
        _rotationSpeed.SetValue(conditionsDrilling._rotationSpeed);
        _fluidDensity.SetValue(conditionsDrilling._fluidDensity);
        // Enum fields are cast to int, so the label shows the enum's numeric value rather than its
        // name.
        _throttle.SetValue((int)conditionsDrilling._throttle);
        _pump1Bushing.SetValue((int)conditionsDrilling._pump1Bushing);
        _pump2Bushing.SetValue((int)conditionsDrilling._pump2Bushing);
        _pump1Speed.SetValue(conditionsDrilling._pump1Speed);
        _pump2Speed.SetValue(conditionsDrilling._pump2Speed);
        _closeParameter.SetValue((int)conditionsDrilling._closeParameter);
        _throttleDegree.SetValue(conditionsDrilling._throttleDegree);

        // The density menu receives the same value, so it starts in agreement with the displayed
        // condition.
        _fluidDensityMenu.OnValueChanged(conditionsDrilling._fluidDensity);

        // Activation comes last, so the panel never appears with stale values.
        gameObject.SetActive(true);
    }
}
