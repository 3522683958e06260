using UnityEngine;

#pragma warning disable 0169, 0414

public class ConditionsSupervisor : MonoBehaviour
{
    [SerializeField] private ConditionElementSupervisor _wellDepth;
    [SerializeField] private ConditionElementSupervisor _liquidVolume;
    [SerializeField] private ConditionElementSupervisor _fluidDensity;
    [SerializeField] private ConditionElementSupervisor _pump1Bushing;
    [SerializeField] private ConditionElementSupervisor _pump2Bushing;
    [SerializeField] private ConditionElementSupervisor _pump1Speed;
    [SerializeField] private ConditionElementSupervisor _pump2Speed;
    [SerializeField] private ConditionElementSupervisor _pump1Pressure;
    [SerializeField] private ConditionElementSupervisor _pump2Pressure;
    [SerializeField] private ConditionElementSupervisor _pump1Consumption;
    [SerializeField] private ConditionElementSupervisor _pump2Consumption;
    [SerializeField] private ConditionElementSupervisor _throttle;
    [SerializeField] private ConditionElementSupervisor _pipePressure;
    [SerializeField] private ConditionElementSupervisor _annularPressure;

    [SerializeField] private ConditionsMenuActivator _menuActivator;

    public int Throttle;
    public  void SetStartConditions(StartConditionsSupervisor startConditions)
    {
        _wellDepth.SetValue(startConditions._wellDepth);
        _liquidVolume.SetValue(startConditions._liquidVolume);
        _fluidDensity.SetValue(startConditions._fluidDensity);
        // The enum is cast to int and then widened to float, so the label shows its numeric value.
        _pump1Bushing.SetValue((int)startConditions._pump1Bushing);
        _pump2Bushing.SetValue((int)startConditions._pump2Bushing);
        _pump1Speed.SetValue(startConditions._pump1Speed);
        _pump2Speed.SetValue(startConditions._pump2Speed);
        _pump1Pressure.SetValue(startConditions._pump1Pressure);
        _pump2Pressure.SetValue(startConditions._pump2Pressure);
        _pump1Consumption.SetValue(startConditions._pump1Consumption);
        _pump2Consumption.SetValue(startConditions._pump2Consumption);
        _throttle.SetValue((int)startConditions._throttle);
        _pipePressure.SetValue(startConditions._pipePressure);
        _annularPressure.SetValue(startConditions._annularPressure);

        // The panel is activated only after every element holds its new value.
        gameObject.SetActive(true);

        _menuActivator.IsSupervisorMode = true;
        // Shifts the throttle enum's value down by one; an enum value of 1 becomes index 0.
        Throttle=(int)startConditions._throttle-1;
    }


}
