/*
 * Inspector-edited scenario settings for drilling mode: start parameters, the changes and depths
 * of the indirect and direct kick signs, the conductor depth, the maximum density, the
 * stabilization pressure and _plastPressure. SetConditions hands them out in order: first to the
 * display panel, then to the ConditionsGNVP store, then to StabilizationPressure.Init. Fields are
 * public because the receivers read them directly.
 */
using System;
using UnityEngine;

public class ConditionsDrillingCheckList : MonoBehaviour
{
    [Header("Осевая нагрузка")] public int _axialLoad;

    /// <summary>
    /// Range only limits the inspector slider; values assigned from code are not clamped.
    /// </summary>
    [Header("Частота вращения инструмента")] [Range(0, 200)]
    public int _rotationSpeed;

    [Header("Плотность бурового раствора")] public int _fluidDensity;

    /// <summary>
    /// Both pumps default to PumpBush._140 until changed in the inspector.
    /// </summary>
    [Header("Диаметр втулок насоса 1")] public PumpBush _pump1Bushing = PumpBush._140;

    [Header("Диаметр втулок насоса 2")] public PumpBush _pump2Bushing = PumpBush._140;

    [Header("Скорость насоса 1")] [Range(0, 125)]
    public int _pump1Speed;

    [Header("Скорость насоса 2")] [Range(0, 125)]
    public int _pump2Speed;

    [Header("Метод закрытия")] public CloseParameter _closeParameter;

    [Header("Используемый дроссель")]
    public Throttle _throttle = Throttle._1;

    [Header("Степень открытия дросселя")] [Range(0, 100)]
    public int _throttleDegree;

    [Space(5)]
    public Conditions _conditionsSetter;

    [Space(5)]
    [Header("Изменение скорости при косв признаке")]
    public float _deltaMechSpeedIndirect;

    [Header("Глубин появления косв признака")]
    public float _wellDepthIndirect;

    [Header("Изменение газосодержания при косв признаке")]
    public float _deltaGasContentIndirect;

    [Header("Изменение скорости при прямом признке")]
    public float _deltaMechSpeedDirect;

    [Header("Глубина прямого признака")]
    public float _wellDepthDirect;

    [Header("Изменение газосодержния при прямом признаке")]
    public float _deltaGasContentDirect;

    [Header("Изменение крут момента")]
    public float _deltaTorqueMomentDirect;

    [Header("Изменение давления в нагн линии")]
    public float _deltaPressureDirect;

    [Header("Изменение скорости выходного потока")]
    public float _deltaFluidSpeedDirect;

    [Header("Глубина кондуктора")]
    public float _conductorDepth;

    [Header("Максимальня плотность")]
    public float _maxDensity;

    [Space(5)]
    public ConditionsGNVP _conditionsGnvpSetter;


    [Header("Давление стабилизации в трубах")]
    public int _pressureStabilization;
    /// <summary>
    /// Receives _pressureStabilization through Init when SetConditions runs.
    /// </summary>
    public  StabilizationPressure _stabilization;

    /// <summary>
    /// Has no header; ConditionsGNVP copies it into PlastPressure.
    /// </summary>
    public float _plastPressure;

    public void SetConditions()
    {
        _conditionsSetter.SetStartConditions(this);
        _conditionsGnvpSetter.SetStartConditions(this);
        _stabilization.Init(_pressureStabilization);
    }
}
