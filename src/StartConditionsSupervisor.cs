/*
 * Holds the starting state of an emergency scenario as inspector fields, grouped under Russian
 * headings for depth, inflow, fluid density, pumps, pressures, volumes, throttles, preventers and
 * valves. SetConditions hands this state to four components in a fixed order. The conditions
 * supervisor and the mnemo display get the whole object, the valve setter gets a flag and the
 * pumps logic gets a list of values. Fields not passed one by one can reach other code only
 * through that object reference, so those two consumers may read any of them. The valves are set
 * before the mnemo, whose pumps logic reads the throttle selection from their states.
 */
using UnityEngine;

public class StartConditionsSupervisor : MonoBehaviour
{
    [SerializeField] private ConditionsSupervisor _conditionsSupervisor;
    [SerializeField] private SupervisorConditionsToMnemo _conditionsToMnemo;
    [SerializeField] private SupervisorValvesStateSetter _valvesStateSetter;
    [SerializeField] private PumpsLogicSupervisor _pumpsLogic;

    [Header("Глубина скважины")]
    public float _wellDepth = 0;
    [Header("Объем притока")]
    public float _liquidVolume = 0;
    [Header("Плотность бур. раствора")]
    public float _fluidDensity = 0;

    [Header("Втулки насоса 1")]
    public PumpBush _pump1Bushing = PumpBush._140;
    [Header("Втулки насоса 2")]
    public PumpBush _pump2Bushing = PumpBush._140;

    [Header("Скорость насоса 1")]
    public float _pump1Speed = 0;
    [Header("Скорость насоса 2")]
    public float _pump2Speed = 0;

    [Header("Дроссель")]
    public Throttle _throttle = Throttle._1;

    /// <summary>
    /// Two headings on one field: order 0 and 1 place the group heading above the field's own
    /// heading.
    /// </summary>
    [Header("Общие значения", order = 0)]
    [Header("Вес на крюке", order = 1)]
    public float _weightOnHook = 100f;
    [Header("Высота инструмента")]
    public float _winchHeight = 3f;

    [Header("Давление насоса 1")]
    public float _pump1Pressure = 0;
    [Header("Давление насоса 2")]
    public float _pump2Pressure = 0;

    [Header("Давление в аккумуляторе")]
    public float _batteryPressure = 210f;
    [Header("Давление воздуха")]
    public float _airPressure = 8f;
    [Header("Давление в ПУГе")]
    public float _pugPressure = 70f;
    [Header("Давление в манифольде")]
    public float _manifoldPressure = 105f;

    [Header("Расход насоса 1")]
    public float _pump1Consumption = 0;
    [Header("Расход насоса 2")]
    public float _pump2Consumption = 0;

    /// <summary>
    /// Counted in steps per its heading, and passed to the pumps logic as an int.
    /// </summary>
    [Header("Объем КП в шагах")]
    public int V_kp = 0;
    public float V_pov;
    public float V_BK;
    public float V_KP;

    [Header("Давление в трубах")]
    public float _pipePressure = 0;
    [Header("Давление в зтрубе")]
    public float _annularPressure = 0;

    public float _hydroFracturingPressure = 0;

    public float V_OS;
    public float V_OK;
    public float H_OK;
    public int _emergencyIndex;

    [Header("Пластовое давление")]
    public float _plastPressure = 0;

    [Header("Газосодержание")]
    public float _gasContent = 0;

    [Header("Открытие дросселя 1")]
    public float _throttle1Degree = 0;
    [Header("Открытие дросселя 2")]
    public float _throttle2Degree = 0;

    [Header("Положение превентора ПУГа")]
    public bool _pugState = false;

    [Header("Положение трубного превентора")]
    public bool _ppgTrubState = false;
    [Header("Положение глухого превентора")]
    public bool _ppgGluhState = true;

    [Header("Положение ЗД 1")]
    public bool _valve1State = false;
    [Header("Положение ЗД 2")]
    public bool _valve2State = true;

    public void SetConditions()
    {
        _conditionsSupervisor.SetStartConditions(this);
        // The valve setter receives only whether throttle 1 is selected.
        _valvesStateSetter.SetValvesStates(_throttle == Throttle._1);
        _conditionsToMnemo.SetConditionsToMnemo(this);
        // The argument order must match the parameters of SetStartValues. All arguments are plain
        // values, so later field changes do not reach the pumps logic without another call.
        _pumpsLogic.SetStartValues(_liquidVolume, V_kp, _hydroFracturingPressure, V_OS, V_OK, H_OK, _emergencyIndex);
    }
}
