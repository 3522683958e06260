/*
 * Runs the well-kill exercise frame by frame once IsSupervisor is set. Pump speeds are turned into
 * fractional stroke counts, and every level and pressure term is a function of those counts. The
 * terms feed the tank level on _fluidVolume, the _pressureTrub and _pressureZatrub gauges, debug
 * Text readouts and the chart controller. SetStartValues and StartPressureIncrement must supply
 * volumes, depth, _plastPressure and the starting density before the level and annulus
 * calculations do anything. UI callbacks (PumpStateChanged, ThrottleStateChanged, SetNewDensity,
 * SealWell) set flags and timers that Update then ramps. Emergencies start at 300 strokes, and the
 * checklist fails on fracture, critical annulus pressure, too much second gas or an incomplete
 * fill at Final.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Almost every method returns at once unless IsSupervisor is true and the application is not
/// paused, so on a non-supervisor instance every gauge and counter stays as it is.
/// </summary>
public class PumpsLogicSupervisor : MonoBehaviour
{
    #region Read
    /// <summary>
    /// Only _pump1's CurrentBushing.QBushing sets the manifold-filled threshold and
    /// _countStepsToWell, even when only _pump2 is running.
    /// </summary>
    [SerializeField] private PumpMM _pump1;

    [SerializeField] private PumpMM _pump2;

    /// <summary>
    /// Receives the clamped sum built in CalculatePipePressure every frame.
    /// </summary>
    [SerializeField] private Scenarios.PressureSensorAnalog _pressureTrub;
    /// <summary>
    /// Written by CalculateZatrubPressure and then read back as the base of DownHolePressure and
    /// _weakPlastPressure, so those values depend on the annulus sum having run earlier in the same
    /// frame.
    /// </summary>
    [SerializeField] private Scenarios.PressureSensorAnalog _pressureZatrub;

    /// <summary>
    /// Indexed by CurrentThrottle, so only entries 0 and 1 are ever read; currentValue is rounded
    /// to a whole opening percentage.
    /// </summary>
    [SerializeField] private List<RadialController> _throttles;

    /// <summary>
    /// Its Value is divided by 1000 to get the internal densities, so a menu value of 1200 becomes
    /// 1.2 in _oldLiquidDensity.
    /// </summary>
    [SerializeField] private MenuValue _fluidDensity;
    /// <summary>
    /// Used both ways: StartPressureIncrement reads it as the starting _liquidVolume,
    /// CalculateLiquidLevel writes the computed level back, and AddResetedLiquid reads the shown
    /// value.
    /// </summary>
    [SerializeField] private MenuValue _fluidVolume;
    [SerializeField] private MenuValue _fluidInSpeed;

    [SerializeField] private Scenarios.Report _report;

    [SerializeField] private ChartsController _charts;

    /// <summary>
    /// Four valves: when 0 and 1 are both open, throttle 0 is selected; when 2 and 3 are both open,
    /// throttle 1 is selected.
    /// </summary>
    [SerializeField] private List<ValveState> _throttleValves;

    [SerializeField] private ConditionsSupervisor _conditionsSupervisor;

    /// <summary>
    /// Each pump's share of _pipePressureC; it is recomputed by CalculatePipePressurePump except
    /// while that pump's stop ramp owns it.
    /// </summary>
    private float _pump1Pressure;
    private float _pump2Pressure;

    private bool _isManifoldEmpty;
    private float _manifoldVolume;

    private float _fluidInValue;

    private float _throttlePressure;
    /// <summary>
    /// Last opening seen by ThrottleStateChanged; a different reading schedules the delayed
    /// throttle recalculation.
    /// </summary>
    private int _oldThrottleOpeningPercent;

    /// <summary>
    /// Stays 0 until SetCriticalPressure is called; any value below 1 makes CheckRingSpacePressure
    /// skip its test.
    /// </summary>
    private float _criticalPressure;

    /// <summary>
    /// Speed captured at start or change, used as the start point when the shown speed lerps to
    /// zero after a stop.
    /// </summary>
    private int _oldPump1Speed;
    private int _oldPump2Speed;

    private float _pumpsStepsCount;

    /// <summary>
    /// Reads CurrentThrottle only for its side effect of syncing _conditionsSupervisor.Throttle
    /// with the valve states.
    /// </summary>
    public void CalcThrottle() {
        _ = CurrentThrottle;
    }

    /// <summary>
    /// The getter writes through to _conditionsSupervisor. Pair 0/1 open selects 0; otherwise pair
    /// 2/3 open selects 1; otherwise the stored selection is kept. If both pairs are open, 0 wins
    /// because it is tested first.
    /// </summary>
    public int CurrentThrottle {
        get {
            if (_throttleValves[0].IsOpen && _throttleValves[1].IsOpen) {
                _conditionsSupervisor.Throttle = 0;
            } else if (_throttleValves[2].IsOpen && _throttleValves[3].IsOpen) {
                _conditionsSupervisor.Throttle = 1;
            }

            return _conditionsSupervisor.Throttle;
        }
    }

    /// <summary>
    /// Rounds the dial value, so a currentValue of 5.4 gives 5: closed for IsThrottleOpen (which
    /// needs more than 5) but on the &gt;= 5 branch in the throttle pressure methods.
    /// </summary>
    private int ThrottleOpeningPercentage => Mathf.RoundToInt(_throttles[CurrentThrottle].currentValue);
    /// <summary>
    /// Update uses this to decide whether the closed-well stroke counters grow or are reset to
    /// zero.
    /// </summary>
    private bool IsThrottleOpen => ThrottleOpeningPercentage > 5f;

    public bool IsSupervisor { get; set; }
    #endregion

    #region Связь с другими объектами
    /// <summary>
    /// Its _plastPressureControl and _weakPlastPressureControl arrays are indexed 0 to 19; every
    /// failure path zeroes all 20 entries of both before calling Proval.
    /// </summary>
    [SerializeField] private SupervisorCheckList _checkList;

    /// <summary>
    /// _emergencySituation fires in StartEmergency. The other triggers fire from the level,
    /// hydrostatic and annulus calculations, and On() is called on every frame their condition
    /// holds, not once.
    /// </summary>
    [SerializeField] private Scenario_Trigger _emergencySituation;
    [SerializeField] private Scenario_Trigger _manifoldPumpedTrigger;
    [SerializeField] private Scenario_Trigger _bkFullTrigger;
    [SerializeField] private Scenario_Trigger _startGasOutputTrigger;
    [SerializeField] private Scenario_Trigger _endGasOutputTrigger;
    [SerializeField] private Scenario_Trigger _kpFullTrigger;
    #endregion

    #region Report
    private float V_Gas;
    private float V_KP;
    /// <summary>
    /// Set to 3.5 times V_Gas in SetStartValues.
    /// </summary>
    private float _gasVolume;
    /// <summary>
    /// Grows by 5 per second while _isSecondGasStart is true. Once it reaches 1500, which takes 300
    /// s of continuous growth, the exercise fails, and Proval is called again on each later frame.
    /// With both pumps off and the throttle at 0 it also adds volume/200 to the annulus gauge.
    /// </summary>
    private float _secondGasVolume;
    private bool _isSecondGasStart;
    private bool _is25Deducted;
    /// <summary>
    /// Set by SetStartValues; CheckPressures compares _weakPlastPressure against it every frame.
    /// </summary>
    private float _hydroFracturingPressure;

    /// <summary>
    /// Both hydrostatic values are capped at this, so _plastPressure minus either of them is never
    /// negative.
    /// </summary>
    private float _plastPressure;
    public float PlastPressure => _plastPressure;

    /// <summary>
    /// Internal densities are menu values divided by 1000; the new one is only used after
    /// SetNewDensity.
    /// </summary>
    private float _oldLiquidDensity;
    private float _newLiquidDensity;

    private float _pressureOfWeightedLiquid;
    private float _wellDepth;
    private float _weightedLiquidDepth;
    private float _weightedLiquidDepthZatrub;

    /// <summary>
    /// Set only by SetNewDensity and never cleared here; it enables the after-change stroke
    /// counters and the new-density terms E, G and H_ytkp.
    /// </summary>
    private bool _isNewDensityInstalled;

    private float _pumpsStepsCountChangedLiquid;
    private int _waitStepsCountChangedLiquid = 1;

    private bool _isLiftEnded;

    /// <summary>
    /// Volumes stored by StartPressureIncrement. Code turns a volume into strokes by dividing by 60
    /// × QBushing, or by QTotal × 60 / speed when both pumps count; e.g. 1200 at QBushing 10 is
    /// 1200 / 600 = 2 strokes.
    /// </summary>
    private float V_Pov;
    private float V_BK;
    private float V_KPLitres;

    private float _pressureGas;

    /// <summary>
    /// Terms of the _pressureTrub sum: C pump pressure, D throttle term, E new-density term, G the
    /// gas-removal term (zero or negative), plus _pipePressureAdding for the slow rise while shut
    /// in.
    /// </summary>
    private float _pipePressureC;
    private float _pipePressureD;
    private float _pipePressureE;
    private float _pipePressureG;
    /// <summary>
    /// Starts at 1 so the first washed frame passes the &gt; 0 test in
    /// CalculatePipePressureWashing. That frame stores G itself, which is zero or negative, so the
    /// test fails afterwards and the 7-second ramp starts only once.
    /// </summary>
    private float _oldPipePressureG = 1f;
    private float _pipePressureAdding;

    private float _timeForPump1Decrement;
    private float _timeForPump2Decrement;

    /// <summary>
    /// Counts seconds while the shut-in rise is armed and gas is not washed; each full 60 s adds
    /// 0.5 to _pipePressureAdding, so 3 minutes add 1.5.
    /// </summary>
    private float _pressuresIncrementTimer;
    private bool _isPressuresIncrementStart;

    private int _countStepsToWell;
    private float _countStepsToOneCheck;
    private int _checkIndex;
    private float _currentStepsCountToCheck;

    /// <summary>
    /// Fractional strokes pumped while IsThrottleOpen is false; both are reset to zero on any frame
    /// where the throttle is above 5 percent.
    /// </summary>
    private float _countStepsToCloseWellPump1;
    private float _countStepsToCloseWellPump2;

    /// <summary>
    /// Fractional strokes since the new density was set; they drive the hydrostatic, E, G and
    /// weak-formation new-density depths.
    /// </summary>
    private float _countStepsAfterChangeDensityPump1;
    private float _countStepsAfterChangeDensityPump2;

    /// <summary>
    /// Running totals of fractional strokes per pump; floored separately, they form the
    /// countOfSteps used by nearly every calculation.
    /// </summary>
    private float _countTotalStepsPump1;
    private float _countTotalStepsPump2;

    private float _deletedGasVolume;
    private float _liquidVolume;

    /// <summary>
    /// Pressure captured when a pump turns off; the 10-second ramp lerps from it to zero.
    /// </summary>
    private float _oldPump1Pressure;
    private float _oldPump2Pressure;

    private float _hydroStatPressure;
    /// <summary>
    /// Set by CheckWashingGas and never cleared here; it freezes level C at -3.5 × _liquidVolume,
    /// stops the shut-in rise and ramps G to zero.
    /// </summary>
    private bool _isGasWashed;
    /// <summary>
    /// Replaced by whichever button SetNewDensity receives; CheckEnableButton writes to the stored
    /// one, so it must be assigned before the first pump change.
    /// </summary>
    [SerializeField] private Button _buttonChangeLiquidDensity;
    #endregion

    #region Расчет для забойного давления 
    /// <summary>
    /// False until StartPressureIncrement finishes, so the tank level, gas check and annulus sum
    /// are not computed before then.
    /// </summary>
    private bool _isStartConditionsSetted;
    #endregion

    #region Расчет забойного давления

    /// <summary>
    /// Terms of the displayed tank level, combined as A + B + C - D + E - F, where A is
    /// _liquidVolume.
    /// </summary>
    private float _liquidLevelB;
    private float _liquidLevelC;
    private float _liquidLevelD;
    private float _liquidLevelE;
    private float _liquidLevelF;

    /// <summary>
    /// Annulus-side hydrostatic and extra terms; they enter _pressureZatrub as _plastPressure -
    /// hydrostatic + D + G.
    /// </summary>
    private float _hydrostatPressureZatrub;
    private float _zatrubPressureG;
    private float _zatrubPressureD;
    #endregion

    #region UI
    /// <summary>
    /// Debug readouts written by CalculatePipePressure (A to G) and CalculateHydrostatPressure (H).
    /// </summary>
    public Text _A;
    public Text _B;
    public Text _C;
    public Text _D;
    public Text _E;
    public Text _F;
    public Text _G;
    public Text _H;

    [Header("Уровень в емкостях")]
    public Text _liquidA;
    public Text _liquidB;
    public Text _liquidC;
    public Text _liquidD;
    public Text _liquidE;
    public Text _liquidF;

    [Header("Затруб")]
    public Text _zatrubA;
    public Text _zatrubB;
    public Text _zatrubC;
    public Text _zatrubD;
    public Text _zatrubE;
    public Text _zatrubF;
    public Text _zatrubG;
    public Text _zatrubH;
    public Text _K;

    public Text _Hgas;
    public Text _Hytok;

    public Text Debug_HGas2;
    #endregion

    #region Давления насосов
    /// <summary>
    /// True while the matching pump's 10-second stop ramp runs; CalculatePipePressurePump skips
    /// that pump so the lerped pressure survives.
    /// </summary>
    private bool _isPump1Decrement;
    private bool _isPump2Decrement;

    /// <summary>
    /// Pump on/off state at the previous PumpStateChanged call, used to tell a start, a stop or a
    /// speed change apart.
    /// </summary>
    private bool _oldStatePump1;
    private bool _oldStatePump2;
    private bool _isPipePressureGDecrement;
    private float _pressureGTimer;

    /// <summary>
    /// These change only when the throttle methods run with isUsedByThrottle true, which happens
    /// from ThrottlePressureCoroutine; per-frame calls reuse the stored value, so a new opening
    /// takes effect 2 s (annulus) or 4 s (pipe) after a change.
    /// </summary>
    private int _lastSettedPercentage;
    private int _lastSettedPercentageZatrub;

    /// <summary>
    /// Copies of the pump speeds, set by PumpStateChanged and lerped down during a stop ramp; the
    /// open-throttle D term adds them directly.
    /// </summary>
    private int _pump1Speed;
    private int _pump2Speed;
    #endregion

    #region Расчет давления (объем КП)
    private float V_OS;
    private float V_OK;
    /// <summary>
    /// H_OK is the depth used by the weak-formation calculation; H_ytkp runs from 0 to _wellDepth
    /// as new-density fluid passes V_Pov + V_BK worth of strokes and feeds
    /// CalculateDownHolePressure.
    /// </summary>
    private float H_OK;
    private float H_ytkp;
    #endregion

    /// <summary>
    /// Set once the new-density fluid has gone past V_KPLitres worth of strokes in the annulus;
    /// Final fails the exercise unless it is true.
    /// </summary>
    private bool _isNewFullLiquid;

    /// <summary>
    /// Highest whole stroke count already sent to the charts.
    /// </summary>
    private int _oldCountTotalSteps;

    [SerializeField] private List<Button> _throttleValvesButtons;
    [SerializeField] private PreventerState _valve2;
    private float _emergencyPressureDecreaseTimer;
    private float _oldEmergencyPressure;
    private bool _isEmergencyDecreaseStart;
    private float _emergencyDoloto;
    /// <summary>
    /// Amplitude of the emergency 1 and 2 ramp; StartEmergency negates it for emergency 2, so the
    /// pump pressure term moves by -150 instead of +150.
    /// </summary>
    private float _emergency12AddedPressure = 150f;


    private int _waitStepsCount = 1;

    private bool _isPump1Defective;
    private bool _isPump2Defective;

    /// <summary>
    /// Added straight onto the pipe and annulus sums; emergency 3 raises and emergency 4 lowers
    /// them by 0.5 per second while the drift is armed.
    /// </summary>
    private float _emergencyPressureTrub;
    private float _emergencyPressureZatrub;

    private bool _isEmergencyStart;
    private bool _isEmergencyIncrementStart;
    private float _emergencyTimer;

    /// <summary>
    /// Throttle in use when emergency 3 or 4 began; SealWell resumes the drift only while that same
    /// throttle is selected.
    /// </summary>
    private int _defectiveThrottle;

    private int _emergencyIndex;

    public int DefectiveThrottle => _defectiveThrottle;

    /// <summary>
    /// Тип ЧП.
    /// </summary>
    public int EmergencyIndex => _emergencyIndex;

    public bool IsEmergencyStart => _isEmergencyStart;

    /// <summary>
    /// Коллектор заполняется.
    /// </summary>
    public bool IsManifoldPumped;

    /// <summary>
    /// Called only from Update, which guards it with _isEmergencyStart, so it runs once. Case 0
    /// flags the first running pump it finds as defective and reruns PumpStateChanged for it; cases
    /// 1 to 4 arm the per-frame ramp in Update. An index outside 0 to 4 only sets the flag and
    /// fires the trigger.
    /// </summary>
    private void StartEmergency() {
        _isEmergencyStart = true;
        _emergencySituation.On();
        _emergencyTimer = 0f;

        switch (_emergencyIndex) {
            case 0:
                // отказ насоса
                if (_pump1.IsOn) {
                    _pump1.IsPumpDefective = true;
                    PumpStateChanged(1);
                } else if (_pump2.IsOn) {
                    _pump2.IsPumpDefective = true;
                    PumpStateChanged(2);
                }
                break;

            case 1:
                // повышение давления
                _isEmergencyIncrementStart = true;
                break;

            case 2:
                // понижение давления
                _isEmergencyIncrementStart = true;
                // Flips the sign so emergency 2 ramps the pump term from 0 to -150 over 10 s.
                _emergency12AddedPressure *= -1f;
                break;

            case 3:
                // пропала прокачка
                _isEmergencyIncrementStart = true;
                _defectiveThrottle = CurrentThrottle;
                break;

            case 4:
                // пробка в штуцере
                _isEmergencyIncrementStart = true;
                _defectiveThrottle = CurrentThrottle;
                break;
        }
    }

    /// <summary>
    /// Reads _valve2. Closing it enables the throttle valve buttons and, during emergency 3 or 4,
    /// turns the drift into a 10-second ramp to zero. Reopening it with the emergency's throttle
    /// still selected cancels that ramp and resumes the drift.
    /// </summary>
    public void SealWell() {
        // Buttons are only ever enabled here; with _valve2 open, the loop leaves their state
        // unchanged.
        foreach (Button button in _throttleValvesButtons) {
            if (!_valve2.IsOpen) {
                button.interactable = true;
            }
        }

        if (!_valve2.IsOpen) // закрылся вентиль
        {
            if (_isEmergencyIncrementStart && (_emergencyIndex == 3 || _emergencyIndex == 4)) {
                _isEmergencyIncrementStart = false;
                _emergencyPressureDecreaseTimer = 0f;
                // The ramp starts from the pipe-side value and Update copies it onto the annulus
                // side, so both fall together from the same number.
                _oldEmergencyPressure = _emergencyPressureTrub;
                _isEmergencyDecreaseStart = true;
            }
        } else // открылся вентиль
          {
            if (_isEmergencyStart) {
                if (_emergencyIndex == 3 || _emergencyIndex == 4) {
                    if (_defectiveThrottle == CurrentThrottle) {
                        _isEmergencyDecreaseStart = false;
                        _isEmergencyIncrementStart = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Order matters. Ramps and stroke counters advance first. Then the throttle D terms,
    /// hydrostatic, E, G, the gas check, the pipe sum, the tank level, the annulus sum, the
    /// weak-formation and downhole values run in that order, so each sum uses terms computed this
    /// frame. Charts, the emergency start and the pressure checks come last.
    /// </summary>
    private void Update() {
        if (!IsSupervisor) {
            return;
        }
        if (PauseApplication.IsApplicationPause) {
            return;
        }

        if (_isEmergencyDecreaseStart) {
            _emergencyPressureDecreaseTimer += Time.deltaTime;
            // The lerp fraction runs from 0 to 1 over 10 s; starting at 4, both emergency values
            // read 2 after 5 s.
            _emergencyPressureTrub = Mathf.Lerp(_oldEmergencyPressure, 0f, _emergencyPressureDecreaseTimer / 10f);
            _emergencyPressureZatrub = _emergencyPressureTrub;
            if (_emergencyPressureDecreaseTimer >= 10f) {
                _emergencyPressureTrub = 0f;
                _emergencyPressureZatrub = 0f;
                _isEmergencyDecreaseStart = false;
            }
        }

        if (_isPressuresIncrementStart && !_isGasWashed) {
            _pressuresIncrementTimer += Time.deltaTime;
            // Subtracting 60 keeps the leftover time so partial minutes are not lost, but at most
            // 0.5 is added per frame.
            if (_pressuresIncrementTimer >= 60f) {
                _pipePressureAdding += 0.5f;
                _pressuresIncrementTimer -= 60f;
            }
        }

        if (_isPipePressureGDecrement) {
            _pressureGTimer += Time.deltaTime;
            if (_pressureGTimer >= 7f) {
                _pipePressureG = 0f;
                _isPipePressureGDecrement = false;
            } else {
                // Ramps G from its washed value to zero over 7 s; e.g. -20 reads -10 at 3.5 s.
                _pipePressureG = Mathf.Lerp(_oldPipePressureG, 0f, _pressureGTimer / 7f);
            }
        }

        if (_isPump1Decrement) {
            _timeForPump1Decrement += Time.deltaTime;

            // At 10 s the pump's pressure and tracked speed are forced to exactly zero and the
            // ramp ends.
            if (_timeForPump1Decrement >= 10f) {
                _pump1Pressure = 0f;
                _isPump1Decrement = false;
                _pump1Speed = 0;
            } else {
                _pump1Pressure = Mathf.Lerp(_oldPump1Pressure, 0f, _timeForPump1Decrement / 10f);
                _pump1Speed = Mathf.RoundToInt(Mathf.Lerp(_oldPump1Speed, 0f, _timeForPump1Decrement / 10f));
            }

            // CalculatePipePressurePump leaves a ramping pump's pressure alone, so this call only
            // refreshes the _pipePressureC total.
            CalculatePipePressurePump();
        }

        if (_isPump2Decrement) {
            _timeForPump2Decrement += Time.deltaTime;

            if (_timeForPump2Decrement >= 10f) {
                _pump2Pressure = 0f;
                _isPump2Decrement = false;
                _pump2Speed = 0;
            } else {
                _pump2Pressure = Mathf.Lerp(_oldPump2Pressure, 0f, _timeForPump2Decrement / 10f);
                _pump2Speed = Mathf.RoundToInt(Mathf.Lerp(_oldPump2Speed, 0f, _timeForPump2Decrement / 10f));
            }

            CalculatePipePressurePump();
        }

        if (_pump1.IsOn) {
            // At Speed 60, one second adds exactly 1 stroke.
            _countTotalStepsPump1 += _pump1.Speed * Time.deltaTime / 60f;
        }

        if (_pump2.IsOn) {
            _countTotalStepsPump2 += _pump2.Speed * Time.deltaTime / 60f;
        }

        // Each pump is floored on its own, so 0.6 + 0.6 fractional strokes count as 0.
        int countOfSteps = Mathf.FloorToInt(_countTotalStepsPump1) + Mathf.FloorToInt(_countTotalStepsPump2);

        // Both branches call the D methods with isUsedByThrottle false, so they work from the
        // stored percentages; only the handling of the closed-well counters differs.
        if (!IsThrottleOpen) {
            if (_pump1.IsOn) {
                _countStepsToCloseWellPump1 += _pump1.Speed * Time.deltaTime / 60f;
            }

            if (_pump2.IsOn) {
                _countStepsToCloseWellPump2 += _pump2.Speed * Time.deltaTime / 60f;
            }

            CalculatePipePressureThrottle(ThrottleOpeningPercentage, false);
            CalculateZatrubPressureThrottle(ThrottleOpeningPercentage, false);
        } else {
            _countStepsToCloseWellPump1 = 0f;
            _countStepsToCloseWellPump2 = 0f;

            CalculatePipePressureThrottle(ThrottleOpeningPercentage, false);
            CalculateZatrubPressureThrottle(ThrottleOpeningPercentage, false);
        }

        // The hydrostatic value is only recomputed here after a density change; before that it
        // keeps the value set in StartPressureIncrement.
        if (_isNewDensityInstalled) {
            if (_pump1.IsOn) {
                _countStepsAfterChangeDensityPump1 += _pump1.Speed * Time.deltaTime / 60f;
            }

            if (_pump2.IsOn) {
                _countStepsAfterChangeDensityPump2 += _pump2.Speed * Time.deltaTime / 60f;
            }

            CalculateHydrostatPressure();
        }

        CalculatePipePressureChangedDensity();
        CalculatePipePressureWashing();
        CheckWashingGas();
        CalculatePipePressure();
        CalculateLiquidLevel();
        CalculateZatrubPressure();
        CalculateWeakPlastPressure();
        CalculateDownHolePressure();

        // One chart point per new whole count; if a frame skips several strokes, only the latest
        // count is added.
        if (countOfSteps > _oldCountTotalSteps) {
            _charts.AddDataToCharts(countOfSteps);
            _oldCountTotalSteps = countOfSteps;
        }

        // 300 whole strokes of both pumps combined starts the configured emergency.
        if (countOfSteps >= 300 && !_isEmergencyStart) {
            StartEmergency();
        }

        CheckPressures(countOfSteps);

        if (_isSecondGasStart) {
            _secondGasVolume += 5f * Time.deltaTime;
        }

        // Nothing here stops this check, so once the volume reaches 1500 Proval is called on every
        // later frame.
        if (_secondGasVolume >= 1500f) {
            for (int i = 0; i < 20; i++) {
                _checkList._plastPressureControl[i] = 0;
                _checkList._weakPlastPressureControl[i] = 0;
            }

            _checkList.Proval("Объем второй пачки превысил 1500 л.");
        }

        if (_isEmergencyIncrementStart) {
            _emergencyTimer += Time.deltaTime;

            // Emergencies 1 and 2 lerp _emergencyDoloto to its amplitude over 10 s and refresh the
            // pump pressure term each frame.
            if (_emergencyIndex == 1 || _emergencyIndex == 2) // Дробление для 1 и 2 ЧП
              {
                _emergencyDoloto = Mathf.Lerp(0f, _emergency12AddedPressure, _emergencyTimer / 10f);
                if (_emergencyTimer >= 10f) {
                    _isEmergencyIncrementStart = false;
                }

                CalculatePipePressurePump();
            } else if (_emergencyIndex == 3) {
                // Emergencies 3 and 4 have no end time here; they drift until SealWell switches to
                // the decrease ramp.
                _emergencyPressureTrub += 0.5f * Time.deltaTime;
                _emergencyPressureZatrub += 0.5f * Time.deltaTime;
            } else if (_emergencyIndex == 4) {
                _emergencyPressureTrub -= 0.5f * Time.deltaTime;
                _emergencyPressureZatrub -= 0.5f * Time.deltaTime;
            }
        }

        // Коллектор нагнетания заполняется

        if (!IsManifoldPumped && V_Pov > 100f) {           
            // The V_Pov > 100 guard keeps this from firing before StartPressureIncrement sets
            // V_Pov. With V_Pov 1200 and _pump1's QBushing 10, it fires at 1200 / 600 = 2 whole
            // strokes.
            if (countOfSteps >= V_Pov / (60f *_pump1.CurrentBushing.QBushing)) {
                IsManifoldPumped = true;

                _manifoldPumpedTrigger.On();
            }
        }
    }

    #region Расчет для забойного давления 
    /// <summary>
    /// B rises linearly to 2.5 × _liquidVolume as whole strokes approach the V_KPLitres stroke
    /// count, then stays there. E.g. _liquidVolume 2, V_KPLitres 6000, one pump at speed 60 with
    /// QBushing 10: QTotal 600, stepsToSkvazhina 6000×60/(600×60) = 10, so 4 strokes give 5 × 0.4 =
    /// 2. With both pumps stopped, B keeps its last value.
    /// </summary>
    private void CalculateLiquidLevelB() {
        if (!IsSupervisor) {
            return;
        }
        if (PauseApplication.IsApplicationPause) {
            return;
        }

        if (_pump1.Speed <= 0 && _pump2.Speed <= 0) {
            return;
        }

        float QTotal = _pump1.CurrentBushing.QBushing * _pump1.Speed + _pump2.CurrentBushing.QBushing * _pump2.Speed;
        int countOfSteps = Mathf.FloorToInt(_countTotalStepsPump1) + Mathf.FloorToInt(_countTotalStepsPump2);
        float stepsToSkvazhina = (V_KPLitres * (_pump1.Speed + _pump2.Speed)) / (QTotal * 60f);

        if (countOfSteps >= stepsToSkvazhina) {
            _liquidLevelB = 2.5f * _liquidVolume;
        } else {
            _liquidLevelB = 2.5f * _liquidVolume * (countOfSteps / stepsToSkvazhina);
        }
    }

    /// <summary>
    /// C is 0 until stepsToSkvazhina strokes. After that it falls by 0.001 × QTotal × 60 / speed
    /// per stroke, 0.6 in the example above, so 5 strokes past gives -3. Once gas is washed it
    /// jumps to -3.5 × _liquidVolume. The matching trigger fires on every such frame.
    /// </summary>
    private void CalculateLiquidLevelC() {
        if (!IsSupervisor) {
            return;
        }
        if (PauseApplication.IsApplicationPause) {
            return;
        }

        if (_pump1.Speed <= 0 && _pump2.Speed <= 0) {
            return;
        }

        float QTotal = _pump1.CurrentBushing.QBushing * _pump1.Speed + _pump2.CurrentBushing.QBushing * _pump2.Speed;
        int countOfSteps = Mathf.FloorToInt(_countTotalStepsPump1) + Mathf.FloorToInt(_countTotalStepsPump2);
        float stepsToSkvazhina = (V_KPLitres * (_pump1.Speed + _pump2.Speed)) / (QTotal * 60f);

        if (countOfSteps - stepsToSkvazhina < 0f) {
            _liquidLevelC = 0f;
        } else {
            if (_isGasWashed) {
                _liquidLevelC = -3.5f * _liquidVolume;
                _endGasOutputTrigger.On();
            } else {
                _liquidLevelC = -1 * (countOfSteps - stepsToSkvazhina) * 0.001f / ((_pump1.Speed + _pump2.Speed) / (QTotal * 60f));
                _startGasOutputTrigger.On();
            }
        }
    }

    /// <summary>
    /// D is 0 whenever the rounded opening is above 5. Otherwise it equals the closed-well strokes
    /// × QTotal × 60 / (1000 × speed): 5 strokes at QTotal 600 and speed 60 give 3. It is capped at
    /// A + B so the displayed level cannot drop below C + E - F.
    /// </summary>
    private void CalculateLiquidLevelD() {
        if (!IsSupervisor) {
            return;
        }
        if (PauseApplication.IsApplicationPause) {
            return;
        }

        if (IsThrottleOpen) {
            _liquidLevelD = 0f;
            return;
        }

        if (_pump1.Speed <= 0 && _pump2.Speed <= 0) {
            return;
        }

        float QTotal = _pump1.CurrentBushing.QBushing * _pump1.Speed + _pump2.CurrentBushing.QBushing * _pump2.Speed;
        int stepsChangedLiquid = Mathf.FloorToInt(_countStepsToCloseWellPump1) + Mathf.FloorToInt(_countStepsToCloseWellPump2);
        _liquidLevelD = (stepsChangedLiquid * (QTotal * 60f)) / (1000 * (_pump1.Speed + _pump2.Speed));

        if (_liquidLevelD > _liquidVolume + _liquidLevelB) {
            if (!IsThrottleOpen) {
                _liquidLevelD = _liquidVolume + _liquidLevelB;
            }
        }
    }

    /// <summary>
    /// Same form as D but driven by the after-change counters; 0 until a new density is set, and
    /// kept unchanged while both pumps are stopped.
    /// </summary>
    private void CalculateLiquidLevelE() {
        if (!IsSupervisor) {
            return;
        }
        if (PauseApplication.IsApplicationPause) {
            return;
        }

        if (_pump1.Speed <= 0 && _pump2.Speed <= 0) {
            return;
        }

        if (!_isNewDensityInstalled) {
            _liquidLevelE = 0f;
            return;
        }

        int stepsChangedLiquid = Mathf.FloorToInt(_countStepsAfterChangeDensityPump1) + Mathf.FloorToInt(_countStepsAfterChangeDensityPump2);
        float QTotal = _pump1.CurrentBushing.QBushing * _pump1.Speed + _pump2.CurrentBushing.QBushing * _pump2.Speed;
        _liquidLevelE = stepsChangedLiquid * (QTotal * 60f) / (1000 * (_pump1.Speed + _pump2.Speed));

    }

    /// <summary>
    /// B must run before D, because D's cap reads this frame's B. F only changes through
    /// AddResetedLiquid.
    /// </summary>
    private void CalculateLiquidLevel() {
        if (!IsSupervisor) {
            return;
        }
        if (PauseApplication.IsApplicationPause) {
            return;
        }

        if (!_isStartConditionsSetted) {
            return;
        }

        CalculateLiquidLevelB();
        CalculateLiquidLevelC();
        CalculateLiquidLevelD();
        CalculateLiquidLevelE();

        _fluidVolume.OnValueChanged(_liquidVolume + _liquidLevelB + _liquidLevelC - _liquidLevelD + _liquidLevelE - _liquidLevelF);

        _liquidA.text = $"A={_liquidVolume}";
        _liquidB.text = $"B={_liquidLevelB}";
        _liquidC.text = $"C={_liquidLevelC}";
        _liquidD.text = $"D={_liquidLevelD}";
        _liquidE.text = $"E={_liquidLevelE}";
        _liquidF.text = $"F={_liquidLevelF}";
    }

    /// <summary>
    /// Adds the currently shown level to F, so if the display shows 7, the next computed level is 7
    /// lower, and about 0 if no other term moves.
    /// </summary>
    public void AddResetedLiquid() {
        if (!IsSupervisor) {
            return;
        }
        if (PauseApplication.IsApplicationPause) {
            return;
        }

        _liquidLevelF += _fluidVolume.Value;
    }

    /// <summary>
    /// Only the first group is clamped: C and E are added after the clamp. E.g. A 300, B 280, D 0,
    /// adding 0, G -30 and emergency 0 give -10, which becomes 0, so C 40 shows as 40 rather than
    /// 30.
    /// </summary>
    private void CalculatePipePressure() {
        if (!IsSupervisor) {
            return;
        }
        if (PauseApplication.IsApplicationPause) {
            return;
        }

        float summ = _plastPressure - _hydroStatPressure + _pipePressureD + _pipePressureAdding + _pipePressureG + _emergencyPressureTrub;

        if (summ < 0f) {
            summ = 0f;
        }

        summ += _pipePressureC + _pipePressureE;

        _pressureTrub.CurrentValue = summ;

        _A.text = $"A={_plastPressure}";
        _B.text = $"B={_hydroStatPressure}";
        _C.text = $"C={_pipePressureC}";
        _D.text = $"D={_pipePressureD}";
        _E.text = $"E={_pipePressureE}";
        _F.text = $"F={_pipePressureAdding}";
        _G.text = $"G={_pipePressureG}";
    }

    /// <summary>
    /// overalK is the fraction of V_BK + V_KPLitres pumped after the first V_Pov worth of strokes,
    /// so it is negative until then and E clamps to 0. overalS is the density rise (new − old)
    /// times both pumps' pressure curves, as pump pressure scales with density. E follows overalK ×
    /// overalS up to full overalS once overalK passes 1. With no flow, E keeps its last value.
    /// </summary>
    private void CalculatePipePressureChangedDensity() {
        if (!IsSupervisor) {
            return;
        }
        if (PauseApplication.IsApplicationPause) {
            return;
        }

        if (!_isNewDensityInstalled) {
            _pipePressureE = 0f;
            return;
        }

        float overalQ = (_pump1.Speed * _pump1.CurrentBushing.QBushing + _pump2.Speed * _pump2.CurrentBushing.QBushing) * 60f;

        if (overalQ <= 0.0001f) {
            return;
        }

        float overalK = (Mathf.FloorToInt(_countStepsAfterChangeDensityPump1) + Mathf.FloorToInt(_countStepsAfterChangeDensityPump2) - V_Pov * (_pump1.Speed + _pump2.Speed) / overalQ) / ((V_BK + V_KPLitres) * (_pump1.Speed + _pump2.Speed) / overalQ);

        float overalS = (_newLiquidDensity - _oldLiquidDensity) * ((_pump1.CurrentBushing.MaxPressure + _emergencyDoloto) * Mathf.Pow(_pump1.Speed / 125f, 2f) + (_pump2.CurrentBushing.MaxPressure + _emergencyDoloto) * Mathf.Pow(_pump2.Speed / 125f, 2f));

        if (overalK > 1f) {
            _pipePressureE = overalS;
        } else {
            _pipePressureE = overalS * overalK;
        }

        if (_pipePressureE <= 0f) {
            _pipePressureE = 0f;
        }
    }

    /// <summary>
    /// Before the change, the value is old density × 0.1 × depth. After it, H2 is the new-fluid
    /// depth, proportional to strokes past V_Pov relative to V_BK. E.g. depth 2000, old 1.2, new
    /// 1.4 and H2 500 give 1.2×0.1×1500 + 1.4×0.1×500 = 180 + 70 = 250. With pumps stopped the
    /// value is kept and the H readout shows 0.
    /// </summary>
    private void CalculateHydrostatPressure() {
        if (!IsSupervisor) {
            return;
        }
        if (PauseApplication.IsApplicationPause) {
            return;
        }

        if (!_isNewDensityInstalled) {
            _hydroStatPressure = _oldLiquidDensity * 0.1f * _wellDepth;
        } else {

            float H2 = 0f;

            if (_pump1.Speed > 0 || _pump2.Speed > 0) {
                float numerator = _wellDepth * (Mathf.FloorToInt(_countStepsAfterChangeDensityPump1) + Mathf.FloorToInt(_countStepsAfterChangeDensityPump2) - V_Pov * (_pump1.Speed + _pump2.Speed) / ((_pump1.Speed * _pump1.CurrentBushing.QBushing + _pump2.Speed * _pump2.CurrentBushing.QBushing) * 60f));
                float denominator = V_BK * (_pump1.Speed + _pump2.Speed) / ((_pump1.Speed * _pump1.CurrentBushing.QBushing + _pump2.Speed * _pump2.CurrentBushing.QBushing) * 60f);

                
                H2 = numerator / denominator;
                if (H2 < 0f) {
                    H2 = 0f;
                }

                // Once H2 reaches the well depth, the whole column uses the new density and the
                // trigger fires on every such frame.
                if (H2 >= _wellDepth) {
                    H2 = _wellDepth;

                    _bkFullTrigger.On();

                    _hydroStatPressure = _newLiquidDensity * 0.1f * H2;
                } else {
                    _hydroStatPressure = _oldLiquidDensity * 0.1f * (_wellDepth - H2) + _newLiquidDensity * 0.1f * H2;
                }
            }

            _H.text = $"H={H2}";
        }

        // The cap keeps _plastPressure - _hydroStatPressure at or above zero in the pipe sum.
        if (_hydroStatPressure > _plastPressure) {
            _hydroStatPressure = _plastPressure;
        }
    }

    /// <summary>
    /// (MaxPressure + _emergencyDoloto) × (speed / 125)² × old density; MaxPressure 100, speed 100
    /// and density 1.2 give 100 × 0.64 × 1.2 = 76.8. A stopped pump contributes 0 unless its ramp
    /// is running.
    /// </summary>
    private void CalculatePipePressurePump() {
        if (!IsSupervisor) {
            return;
        }
        if (PauseApplication.IsApplicationPause) {
            return;
        }

        if (!_isPump1Decrement) {
            _pump1Pressure = (_pump1.CurrentBushing.MaxPressure + _emergencyDoloto) * Mathf.Pow(_pump1.Speed / 125f, 2f) * _oldLiquidDensity;
        }

        if (!_isPump2Decrement) {
            _pump2Pressure = (_pump2.CurrentBushing.MaxPressure + _emergencyDoloto) * Mathf.Pow(_pump2.Speed / 125f, 2f) * _oldLiquidDensity;
        }

        _pipePressureC = _pump1Pressure + _pump2Pressure;
    }

    /// <summary>
    /// Before washing, G is 0 until V_KPLitres worth of strokes, then falls linearly. With QTotal
    /// 600, speed 60 and _liquidVolume 2 the slope is 25×600×60 / (3500×2×60) ≈ 2.14 per stroke, so
    /// 10 strokes past gives about -21.4. After washing it only starts the one-time ramp.
    /// </summary>
    private void CalculatePipePressureWashing() {
        if (!IsSupervisor) {
            return;
        }
        if (PauseApplication.IsApplicationPause) {
            return;
        }

        if (_pump1.Speed <= 0 && _pump2.Speed <= 0) {
            return;
        }
        if (_isGasWashed) {
            if (_oldPipePressureG > 0f) {
                _oldPipePressureG = _pipePressureG;
                _isPipePressureGDecrement = true;
                _pressureGTimer = 0f;
            }

            return;
        }

        float QTotal = _pump1.CurrentBushing.QBushing * _pump1.Speed + _pump2.CurrentBushing.QBushing * _pump2.Speed;
        int countOfSteps = Mathf.FloorToInt(_countTotalStepsPump1) + Mathf.FloorToInt(_countTotalStepsPump2);
        float stepsToSkvazhina = (V_KPLitres * (_pump1.Speed + _pump2.Speed)) / (QTotal * 60f);

        if (countOfSteps - stepsToSkvazhina <= 0f) {
            _pipePressureG = 0f;
        } else {
            _pipePressureG = -(25f * QTotal * 60f) / (3500f * _liquidVolume * (_pump1.Speed + _pump2.Speed)) * (countOfSteps - stepsToSkvazhina);
        }
    }

    /// <summary>
    /// The threshold in strokes covers 3500 × _liquidVolume plus V_KPLitres. With _liquidVolume 2,
    /// V_KPLitres 6000 and QTotal 600 at speed 60, that is 13000 × 60 / 36000 ≈ 21.7, so gas counts
    /// as washed at 22 whole strokes, and the shut-in addition is cleared.
    /// </summary>
    private void CheckWashingGas() {
        if (!IsSupervisor) {
            return;
        }
        if (PauseApplication.IsApplicationPause) {
            return;
        }

        if (!_isStartConditionsSetted) {
            return;
        }

        if ((_pump1.Speed <= 0 && _pump2.Speed <= 0) || _isGasWashed) {
            return;
        }

        int countOfSteps = Mathf.FloorToInt(_countTotalStepsPump1) + Mathf.FloorToInt(_countTotalStepsPump2);
        float gasWashedSteps = (3500f * _liquidVolume + V_KPLitres) * (_pump1.Speed + _pump2.Speed) / ((_pump1.CurrentBushing.QBushing * _pump1.Speed + _pump2.CurrentBushing.QBushing * _pump2.Speed) * 60f);

        if (countOfSteps > gasWashedSteps) {
            _isGasWashed = true;
            _pipePressureAdding = 0f;
        }
    }

    /// <summary>
    /// Рассчитывает давление на трубе (Д)
    /// </summary>
    private void CalculatePipePressureThrottle(int newPercentage, bool isUsedByThrottle = true) {
        if (!IsSupervisor) {
            return;
        }
        if (PauseApplication.IsApplicationPause) {
            return;
        }

        if (isUsedByThrottle) {
            _lastSettedPercentage = newPercentage;
        }

        // Open branch, for a stored percentage of at least 5: D is the tracked pump speeds minus
        // the opening above 5, so speeds 60 and 0 at 25 percent give 40. After a density change, a
        // term is added while new-density fluid is between V_Pov and V_Pov + V_BK + V_KPLitres
        // worth of strokes, and it drops to 0 past that.
        if (_lastSettedPercentage >= 5) {
            _pipePressureD = _pump1Speed + _pump2Speed - (_lastSettedPercentage - 5);

            float overalS = 0f;

            if (!_isNewDensityInstalled) {
                overalS = 0f;
            } else if (_pump1.Speed <= 0 && _pump2.Speed <= 0) {
                overalS = 0f;
            } else {
                int countOfSteps = Mathf.FloorToInt(_countStepsAfterChangeDensityPump1) + Mathf.FloorToInt(_countStepsAfterChangeDensityPump2);
                float QTotal = _pump1.Speed * _pump1.CurrentBushing.QBushing + _pump2.Speed * _pump2.CurrentBushing.QBushing;
                float stepsToVikidnaya = (V_Pov * (_pump1.Speed + _pump2.Speed)) / (60f * QTotal);
                float stepsChangedLiquid = countOfSteps - stepsToVikidnaya;

                if (stepsChangedLiquid <= 0f) {
                    overalS = 0f;
                } else {
                    overalS = (stepsChangedLiquid * (95 - (_pump1.Speed + _pump2.Speed)) * QTotal * 60f) / ((V_BK + V_KPLitres) * (_pump1.Speed + _pump2.Speed));
                }

                if (stepsChangedLiquid > ((V_BK + V_KPLitres) * (_pump1.Speed + _pump2.Speed)) / (60f * QTotal)) {
                    overalS = 0f;
                }
            }

            _pipePressureD += overalS;
        } else {
            if (_pump1.Speed > 0 || _pump2.Speed > 0) {
                if (_isGasWashed) {
                    _pipePressureD = (_pump1.CurrentBushing.MaxPressure * Mathf.Pow(_pump1.Speed / 125f, 2f) + _pump2.CurrentBushing.MaxPressure * Mathf.Pow(_pump2.Speed / 125f, 2f)) * (Mathf.FloorToInt(_countStepsToCloseWellPump1) + Mathf.FloorToInt(_countStepsToCloseWellPump2));
                } else {
                    _pipePressureD = (_pump1.CurrentBushing.MaxPressure * Mathf.Pow(_pump1.Speed / 125f, 2f) + _pump2.CurrentBushing.MaxPressure * Mathf.Pow(_pump2.Speed / 125f, 2f)) * (Mathf.FloorToInt(_countStepsToCloseWellPump1) + Mathf.FloorToInt(_countStepsToCloseWellPump2) - _liquidVolume * 1000f * (_pump1.Speed + _pump2.Speed) / ((_pump1.Speed * _pump1.CurrentBushing.QBushing + _pump2.Speed * _pump2.CurrentBushing.QBushing) * 60f));
                }
            }
        }


        // The clamp makes D never negative, for example when the opening above 5 exceeds the
        // summed speeds.
        if (_pipePressureD <= 0f) {
            _pipePressureD = 0f;
        }
    }

    /// <summary>
    /// Рассчитывает давление затруб (Д)
    /// </summary>
    private void CalculateZatrubPressureThrottle(int newPercentage, bool isUsedByThrottle = true) {
        if (!IsSupervisor) {
            return;
        }
        if (PauseApplication.IsApplicationPause) {
            return;
        }

        if (isUsedByThrottle) {
            _lastSettedPercentageZatrub = newPercentage;
        }

        // Same rules as the pipe-side throttle method, but with its own stored percentage, which
        // ThrottlePressureCoroutine updates 2 s before the pipe side.
        if (_lastSettedPercentageZatrub >= 5) {
            _zatrubPressureD = _pump1Speed + _pump2Speed - (_lastSettedPercentageZatrub - 5);

            float overalS = 0f;

            if (!_isNewDensityInstalled) {
                overalS = 0f;
            } else if (_pump1.Speed <= 0 && _pump2.Speed <= 0) {
                overalS = 0f;
            } else {
                int countOfSteps = Mathf.FloorToInt(_countStepsAfterChangeDensityPump1) + Mathf.FloorToInt(_countStepsAfterChangeDensityPump2);
                float QTotal = _pump1.Speed * _pump1.CurrentBushing.QBushing + _pump2.Speed * _pump2.CurrentBushing.QBushing;
                float stepsToVikidnaya = (V_Pov * (_pump1.Speed + _pump2.Speed)) / (60f * QTotal);
                float stepsChangedLiquid = countOfSteps - stepsToVikidnaya;

                if (stepsChangedLiquid <= 0f) {
                    overalS = 0f;
                } else {
                    overalS = (stepsChangedLiquid * (95 - (_pump1.Speed + _pump2.Speed)) * QTotal * 60f) / ((V_BK + V_KPLitres) * (_pump1.Speed + _pump2.Speed));
                }

                if (stepsChangedLiquid > ((V_BK + V_KPLitres) * (_pump1.Speed + _pump2.Speed)) / (60f * QTotal)) {
                    overalS = 0f;
                }
            }

            _zatrubPressureD += overalS;
        } else {
            if (_pump1.Speed > 0 || _pump2.Speed > 0) {
                if (_isGasWashed) {
                    _zatrubPressureD = (_pump1.CurrentBushing.MaxPressure * Mathf.Pow(_pump1.Speed / 125f, 2f) + _pump2.CurrentBushing.MaxPressure * Mathf.Pow(_pump2.Speed / 125f, 2f)) * (Mathf.FloorToInt(_countStepsToCloseWellPump1) + Mathf.FloorToInt(_countStepsToCloseWellPump2));
                } else {
                    _zatrubPressureD = (_pump1.CurrentBushing.MaxPressure * Mathf.Pow(_pump1.Speed / 125f, 2f) + _pump2.CurrentBushing.MaxPressure * Mathf.Pow(_pump2.Speed / 125f, 2f)) * (Mathf.FloorToInt(_countStepsToCloseWellPump1) + Mathf.FloorToInt(_countStepsToCloseWellPump2) - _liquidVolume * 1000f * (_pump1.Speed + _pump2.Speed) / ((_pump1.Speed * _pump1.CurrentBushing.QBushing + _pump2.Speed * _pump2.CurrentBushing.QBushing) * 60f));
                }
            }
        }

        if (_zatrubPressureD <= 0f) {
            _zatrubPressureD = 0f;
        }
    }

    /// <summary>
    /// Before the first whole stroke, the column excludes 1000 × _liquidVolume / 27 of depth; e.g.
    /// 2000, 2.7 and 1.2 give 1.2×0.1×1900 = 228. It then falls while V_KPLitres worth of strokes
    /// pass, rises back over the next 3500 × _liquidVolume worth, and ends at the full column. With
    /// pumps stopped, the last value is kept but still capped.
    /// </summary>
    private void CalculateHydrostatZatrubPressure() {
        if (!IsSupervisor) {
            return;
        }
        if (PauseApplication.IsApplicationPause) {
            return;
        }

        if (!_isStartConditionsSetted) {
            return;
        }

        int countOfSteps = Mathf.FloorToInt(_countTotalStepsPump1) + Mathf.FloorToInt(_countTotalStepsPump2);

        if (countOfSteps < 1) {
            _hydrostatPressureZatrub = _oldLiquidDensity * 0.1f * (_wellDepth - _liquidVolume * 1000f / 27f);

            return;
        }

        if (_pump1.Speed > 0 || _pump2.Speed > 0) {
            float QTotal = _pump1.CurrentBushing.QBushing * _pump1.Speed + _pump2.CurrentBushing.QBushing * _pump2.Speed;
            float stepsPerLitre = (_pump1.Speed + _pump2.Speed) / (QTotal * 60f);

            if (countOfSteps < V_KPLitres * stepsPerLitre) {
                _hydrostatPressureZatrub = _oldLiquidDensity * 0.1f * (_wellDepth - _liquidVolume * 1000f / 27f) - (25f * _liquidVolume * 1000f * countOfSteps * _oldLiquidDensity * 0.1f) / (V_KPLitres * stepsPerLitre * 270f);
            } else if (countOfSteps < (3500f * _liquidVolume + V_KPLitres) * stepsPerLitre) {
                _hydrostatPressureZatrub = _oldLiquidDensity * 0.1f * (_wellDepth - 3.5f * _liquidVolume * 1000f / 27f) + (_oldLiquidDensity * 0.1f * (3500f * _liquidVolume / 27f) * (countOfSteps - V_KPLitres * stepsPerLitre)) / (3500f * _liquidVolume * stepsPerLitre);
            } else {
                _hydrostatPressureZatrub = _oldLiquidDensity * 0.1f * _wellDepth;
            }
        }

        if (_plastPressure < _hydrostatPressureZatrub) {
            _hydrostatPressureZatrub = _plastPressure;
        }
    }

    /// <summary>
    /// Negative term that grows as new-density fluid passes V_Pov + V_BK worth of strokes. E.g.
    /// depth 2000, densities 1.2 and 1.4 and half of the V_KPLitres span done give H_ytkp 1000 and
    /// -0.2×0.1×1000 = -20. Past the full span, the term holds the full-depth value and the fill
    /// flag is set.
    /// </summary>
    private void CalculateZatrubPressureG() {
        if (!IsSupervisor) {
            return;
        }
        if (PauseApplication.IsApplicationPause) {
            return;
        }

        if (!_isNewDensityInstalled) {
            _zatrubPressureG = 0f;
            H_ytkp = 0f;
            return;
        }

        int countOfSteps = Mathf.FloorToInt(_countStepsAfterChangeDensityPump1) + Mathf.FloorToInt(_countStepsAfterChangeDensityPump2);

        if (countOfSteps <= 0 || (_pump1.Speed <= 0 && _pump2.Speed <= 0)) {
            return;
        }

        float QTotal = _pump1.Speed * _pump1.CurrentBushing.QBushing + _pump2.Speed * _pump2.CurrentBushing.QBushing;
        float stepsPerLitre = (_pump1.Speed + _pump2.Speed) / (60f * QTotal);
        float steps = countOfSteps - (V_Pov + V_BK) * stepsPerLitre;

        if (steps <= 0f) {
            _zatrubPressureG = 0f;
            H_ytkp = 0f;
        } else if (steps > V_KPLitres * stepsPerLitre) {
            _zatrubPressureG = -(_newLiquidDensity - _oldLiquidDensity) * 0.1f * _wellDepth;
            H_ytkp = _wellDepth;

            _isNewFullLiquid = true;
            _kpFullTrigger.On();
        } else {
            H_ytkp = _wellDepth * steps / (V_KPLitres * stepsPerLitre);
            _zatrubPressureG = -(_newLiquidDensity - _oldLiquidDensity) * 0.1f * H_ytkp;
            _zatrubH.text = $"H={H_ytkp}";
        }
    }

    /// <summary>
    /// Pass or fail at the end of the exercise depends only on whether the annulus was filled with
    /// the new density.
    /// </summary>
    public void Final() {
        if (!IsSupervisor) {
            return;
        }

        if (!_isNewFullLiquid) {
            for (int i = 0; i < 20; i++) {
                _checkList._plastPressureControl[i] = 0;
                _checkList._weakPlastPressureControl[i] = 0;
            }

            _checkList.Proval("Скважина не заполнена УТБР полностью.");
        } else {
            _checkList.Finish();
        }
    }
    public bool IsFullNewLiquid => _isNewFullLiquid;

    /// <summary>
    /// The hydrostatic term must run before G, and both before the gauge sum. The second-gas term
    /// is added only with both pumps off and a rounded opening of 0, since an integer at or below
    /// 0.5 must be 0; a volume of 400 adds 2.
    /// </summary>
    private void CalculateZatrubPressure() {
        if (!IsSupervisor) {
            return;
        }
        if (PauseApplication.IsApplicationPause) {
            return;
        }

        if (!_isStartConditionsSetted) {
            return;
        }

        CalculateHydrostatZatrubPressure();
        CalculateZatrubPressureG();

        _pressureZatrub.CurrentValue = _plastPressure - _hydrostatPressureZatrub + _zatrubPressureD + _pipePressureAdding + _zatrubPressureG + _emergencyPressureZatrub;

        if (!_pump1.IsOn && !_pump2.IsOn && ThrottleOpeningPercentage <= 0.5f) {
            _pressureZatrub.CurrentValue += _secondGasVolume / 200f;
        }

        _zatrubA.text = $"A={_plastPressure}";
        _zatrubB.text = $"B={_hydrostatPressureZatrub}";
        _zatrubC.text = $"C={0}";
        _zatrubD.text = $"D={_zatrubPressureD}";
        _zatrubE.text = $"E={0}";
        _zatrubF.text = $"F={_pipePressureAdding}";
        _zatrubG.text = $"G={_zatrubPressureG}";
    }

    public float SecondGasVolume => _secondGasVolume;

    /// <summary>
    /// Records the whole stroke count whenever downhole pressure is below _plastPressure or more
    /// than 25 above it, once per count. Second gas grows only while downhole pressure is below. A
    /// fracture fails the exercise on every frame it holds.
    /// </summary>
    private void CheckPressures(int countOfSteps) {
        if (_plastPressure > DownHolePressure || DownHolePressure - _plastPressure > 25f) {
            if (_incorrectStepsDownHolePressure.IndexOf(countOfSteps) < 0) {
                _incorrectStepsDownHolePressure.Add(countOfSteps);
            }
        }

        _isSecondGasStart = _plastPressure > DownHolePressure;

        if (_weakPlastPressure > _hydroFracturingPressure) {
            for (int i = 0; i < 20; i++) {
                _checkList._plastPressureControl[i] = 0;
                _checkList._weakPlastPressureControl[i] = 0;
            }

            _checkList.Proval("Гидроразрыв слабого пласта.");
        }
    }

    /// <summary>
    /// Splits the total strokes into 20 intervals and zeroes the control point for each recorded
    /// stroke. With 200 strokes the interval is 10, so a bad count of 57 clears point 5; counts
    /// that map to 20 or more are skipped. Under 20 strokes the interval is one stroke.
    /// </summary>
    public void CalculatePlastControlPoints() {
        int stepsPerControlPoint = Math.Max(1, Mathf.FloorToInt((Mathf.FloorToInt(_countTotalStepsPump1) + Mathf.FloorToInt(_countTotalStepsPump2)) / 20f));

        for (int i = 0; i < _incorrectStepsDownHolePressure.Count; i++) {
            int controlPointIndex = _incorrectStepsDownHolePressure[i] / stepsPerControlPoint;

            if (controlPointIndex < 20) {
                _checkList._plastPressureControl[controlPointIndex] = 0;
            }
        }
    }

    /// <summary>
    /// Acts only if the menu density differs from the starting one by more than 0.1 in menu units;
    /// otherwise nothing changes and the button stays enabled. After it acts, the new density is
    /// fixed for the rest of the exercise.
    /// </summary>
    public void SetNewDensity(Button button) {
        if (!IsSupervisor) {
            return;
        }
        if (PauseApplication.IsApplicationPause) {
            return;
        }

        _buttonChangeLiquidDensity = button;

        if (Math.Abs(_fluidDensity.Value - _oldLiquidDensity * 1000f) > 0.1) {
            button.interactable = false;

            _newLiquidDensity = _fluidDensity.Value / 1000f;
            _weightedLiquidDepth = 0f;
            _weightedLiquidDepthZatrub = 0f;
            _isNewDensityInstalled = true;
        }
    }

    /// <summary>
    /// The button is usable only before any density change and while both pumps are off.
    /// </summary>
    public void CheckEnableButton() {
        if (!IsSupervisor) {
            return;
        }
        if (PauseApplication.IsApplicationPause) {
            return;
        }

        if (!_isNewDensityInstalled && !_pump1.IsOn && !_pump2.IsOn) {
            _buttonChangeLiquidDensity.interactable = true;
        } else {
            _buttonChangeLiquidDensity.interactable = false;
        }
    }


    /// <summary>
    /// Density and depth must be stored before CalculateHydrostatPressure, which builds the initial
    /// column from them. _isStartConditionsSetted is set afterwards. E.g. volumes 1200 + 6000 +
    /// 6000 at QBushing 10 give _countStepsToWell = ceil(13200 / 600) = 22 and 1.1 strokes per
    /// check.
    /// </summary>
    public void StartPressureIncrement(int currentThrottle, float plastPressure, float wellDepth, float vpov, float vbk, float v_kp) {
        if (!IsSupervisor) {
            return;
        }
        if (PauseApplication.IsApplicationPause) {
            return;
        }

        _isPressuresIncrementStart = true;

        _manifoldVolume = _fluidVolume.Value * 1000f;
        _oldThrottleOpeningPercent = ThrottleOpeningPercentage;
        _oldPump1Speed = _pump1.Speed;
        _oldPump2Speed = _pump2.Speed;
        _plastPressure = plastPressure;
        _oldLiquidDensity = _fluidDensity.Value / 1000f;
        _pressureOfWeightedLiquid = _pressureTrub.CurrentValue;
        _wellDepth = wellDepth;

        V_Pov = vpov;
        V_BK = vbk;
        V_KPLitres = v_kp;

        _liquidVolume = _fluidVolume.Value;

        CalculateHydrostatPressure();
        CalculatePipePressureChangedDensity();

        _isStartConditionsSetted = true;

        _countStepsToWell = Mathf.CeilToInt((V_Pov + V_BK + V_KPLitres) / (60f * _pump1.CurrentBushing.QBushing));
        _countStepsToOneCheck = _countStepsToWell / 20f;
        _currentStepsCountToCheck = _countStepsToOneCheck;
    }

    public void SetCriticalPressure(float criticalPressure) {
        _criticalPressure = criticalPressure;
    }

    private void CalculateThrottlePressure(bool isPump) {
        if (!IsSupervisor) {
            return;
        }
        if (PauseApplication.IsApplicationPause) {
            return;
        }

        // Passes the opening as read now, so the coroutine applies this value even if the dial
        // moves again before it finishes.
        StartCoroutine(ThrottlePressureCoroutine(ThrottleOpeningPercentage));
    }

    /// <summary>
    /// The annulus side changes 2 s after the call and the pipe side 2 s later. Overlapping
    /// coroutines each apply their own snapshot, in the order they finish.
    /// </summary>
    private IEnumerator ThrottlePressureCoroutine(int newPercentage) {
        yield return new WaitForSeconds(2f);

        CalculateZatrubPressureThrottle(newPercentage);

        yield return new WaitForSeconds(2f);

        CalculatePipePressureThrottle(newPercentage);
    }

    public void ThrottleStateChanged() {
        if (!IsSupervisor) {
            return;
        }
        if (PauseApplication.IsApplicationPause) {
            return;
        }

        // The shut-in rise is armed only with both pumps stopped and an opening of at most 5; any
        // other state disarms it without resetting its timer.
        if (_pump1.Speed <= 0 && _pump2.Speed <= 0 && ThrottleOpeningPercentage <= 5) {
            _isPressuresIncrementStart = true;
        } else {
            _isPressuresIncrementStart = false;
        }

        if (ThrottleOpeningPercentage != _oldThrottleOpeningPercent) {
            _oldThrottleOpeningPercent = ThrottleOpeningPercentage;

            CalculateThrottlePressure(false);
        }
    }

    public void PumpStateChanged(int pumpIndex) {
        if (!IsSupervisor) {
            return;
        }
        if (PauseApplication.IsApplicationPause) {
            return;
        }

        // Same arming rule as in ThrottleStateChanged.
        if (_pump1.Speed <= 0 && _pump2.Speed <= 0 && ThrottleOpeningPercentage <= 5) {
            _isPressuresIncrementStart = true;
        } else {
            _isPressuresIncrementStart = false;
        }

        // Edge detection against the previous state: off after on starts the stop ramp, on after
        // off cancels it and takes the new speed, and on after on only updates the speed.
        if (!_pump1.IsOn && _oldStatePump1) {
            _oldPump1Pressure = _pump1Pressure;

            _isPump1Decrement = true;
            _timeForPump1Decrement = 0f;
        } else if (_pump1.IsOn && !_oldStatePump1) {
            _isPump1Decrement = false;
            _timeForPump1Decrement = 0f;
            _pump1Speed = _pump1.Speed;
            _oldPump1Speed = _pump1Speed;
        } else if (_pump1.IsOn && _oldStatePump1) {
            _pump1Speed = _pump1.Speed;
            _oldPump1Speed = _pump1Speed;
        }

        if (!_pump2.IsOn && _oldStatePump2) {
            _oldPump2Pressure = _pump2Pressure;

            _isPump2Decrement = true;
            _timeForPump2Decrement = 0f;
        } else if (_pump2.IsOn && !_oldStatePump2) {
            _isPump2Decrement = false;
            _timeForPump2Decrement = 0f;
            _pump2Speed = _pump2.Speed;
            _oldPump2Speed = _pump2Speed;
        } else if (_pump2.IsOn && _oldStatePump2) {
            _pump2Speed = _pump2.Speed;
            _oldPump2Speed = _pump2Speed;
        }

        // Stored only after both pumps are compared, so the next call sees this call's states.
        _oldStatePump1 = _pump1.IsOn;
        _oldStatePump2 = _pump2.IsOn;

        // The pressures are recomputed right away so the gauges react on this call; the D terms
        // keep the stored opening.
        CheckEnableButton();
        CalculateFluidInSpeed();
        CalculatePipePressurePump();
        CalculatePipePressureThrottle(ThrottleOpeningPercentage, false);
        CalculateZatrubPressureThrottle(ThrottleOpeningPercentage, false);
    }

    private void CalculateFluidInSpeed() {
        if (!IsSupervisor) {
            return;
        }
        if (PauseApplication.IsApplicationPause) {
            return;
        }

        // Only running pumps count; e.g. QBushing 10 at speed 60 plus a stopped pump shows 600.
        _fluidInValue = 0f;

        if (_pump1.IsOn) {
            _fluidInValue += _pump1.CurrentBushing.QBushing * _pump1.Speed;
        }

        if (_pump2.IsOn) {
            _fluidInValue += _pump2.CurrentBushing.QBushing * _pump2.Speed;
        }

        _fluidInSpeed.OnValueChanged(_fluidInValue);
    }

    public void CheckRingSpacePressure() {
        if (!IsSupervisor) {
            return;
        }
        // Skipped until a critical pressure of at least 1 is set; once exceeded, the exercise
        // fails.
        if (_criticalPressure < 1f || PauseApplication.IsApplicationPause) {
            return;
        }

        if (_pressureZatrub.CurrentValue > _criticalPressure) {
            for (int i = 0; i < 20; i++) {
                _checkList._plastPressureControl[i] = 0;
                _checkList._weakPlastPressureControl[i] = 0;
            }

            _checkList.Proval("Критическое давление в кольцевом пространстве.");
        }
    }

    /// <summary>
    /// CalculateZatrubPressure does nothing until StartPressureIncrement has run;
    /// CalculateWeakPlastPressure is gated only by IsSupervisor and pause, and
    /// CalculateDownHolePressure has no gate, so their results here depend on which setup call came
    /// first.
    /// </summary>
    public void SetStartValues(float v_gas, float v_kp, float hydroFractPressure, float v_os, float v_ok, float h_ok, int emergencyIndex) {
        V_Gas = v_gas;
        V_KP = v_kp;
        _gasVolume = 3.5f * V_Gas;
        _hydroFracturingPressure = hydroFractPressure;

        V_OS = v_os;
        V_OK = v_ok;
        H_OK = h_ok;

        _emergencyIndex = emergencyIndex;

        CalculateZatrubPressure();
        CalculateWeakPlastPressure();
        CalculateDownHolePressure();

        _charts.InitAllCharts();
    }
    #endregion

    #region Расчет забойного давления
    /// <summary>
    /// Whole stroke counts at which downhole pressure was out of range; duplicates are skipped when
    /// they are added.
    /// </summary>
    private List<int> _incorrectStepsDownHolePressure = new List<int>();

    private float H_GasDownHole;
    private float _downHolePressure;

    /// <summary>
    /// The gauge is floored before the hydrostatic part is added; a reading of 12.7 with 230 below
    /// gives 242.
    /// </summary>
    public float DownHolePressure => Mathf.FloorToInt(_pressureZatrub.CurrentValue) + _downHolePressure;

    public float HydroFracturingPressure => _hydroFracturingPressure;

    /// <summary>
    /// Before the first stroke, the result is the annulus gauge plus old density × 0.1 × H_OK.
    /// After that, K splits H_OK into old fluid, the H_2 gas column and the H_ytok new-fluid depth.
    /// H_GasDownHole is also computed here and later read by CalculateDownHolePressure. With both
    /// pumps stopped, all of these keep their values.
    /// </summary>
    private void CalculateWeakPlastPressure() {
        if (!IsSupervisor) {
            return;
        }
        if (PauseApplication.IsApplicationPause) {
            return;
        }

        if (Mathf.FloorToInt(_countTotalStepsPump1) + Mathf.FloorToInt(_countTotalStepsPump2) <= 0) {
            _weakPlastPressure = _pressureZatrub.CurrentValue + _oldLiquidDensity * 0.1f * H_OK;
            return;
        }

        if (_pump1.Speed <= 0 && _pump2.Speed <= 0) {
            return;
        }

        float H_ytok = 0f;
        float QTotal = _pump1.CurrentBushing.QBushing * _pump1.Speed + _pump2.CurrentBushing.QBushing * _pump2.Speed;
        int overalSpeed = _pump1.Speed + _pump2.Speed;
        float k1 = V_OS * overalSpeed / (60f * QTotal);
        float k3 = V_OK * overalSpeed / (60f * QTotal);
        float overalK = (V_Pov + V_BK + V_OS) * overalSpeed / (QTotal * 60f);
        float overalP = (V_Pov + V_BK + V_KPLitres) * overalSpeed / (QTotal * 60f);

        if (_isNewDensityInstalled) {
            int countOfSteps = Mathf.FloorToInt(_countStepsAfterChangeDensityPump1) + Mathf.FloorToInt(_countStepsAfterChangeDensityPump2);

            if (countOfSteps <= 0) {
                H_ytok = 0f;
            } else {
                if (countOfSteps - overalK < 0f) {
                    H_ytok = 0f;
                } else if (countOfSteps > overalP) {
                    H_ytok = H_OK;
                } else {
                    H_ytok = H_OK * (countOfSteps - overalK) / k3;
                }
            }
        }

        int countOfAllSteps = Mathf.FloorToInt(_countTotalStepsPump1) + Mathf.FloorToInt(_countTotalStepsPump2);
        float H_2 = 0f;

        // H_2 is 0 until V_OS worth of strokes, rises over the next V_OK worth, falls while 3500 ×
        // _liquidVolume worth passes, then returns to 0.
        if (countOfAllSteps - k1 < 0f) {
            H_2 = 0f;
        } else if (countOfAllSteps < k3 + k1) {
            H_2 = (3500f * _liquidVolume * (countOfAllSteps - k1)) / (27f * k3);
        } else if (countOfAllSteps < (3500f * _liquidVolume * overalSpeed) / (60f * QTotal) + k3 + k1) {
            H_2 = (3500f * _liquidVolume) / 27f - (60f * QTotal * (countOfAllSteps - k1 - k3)) / (overalSpeed * 27f);
        } else {
            H_2 = 0f;
        }


        float K = 0f;

        // Unlike H_2, this rises from the first stroke over V_OS + V_OK worth and then falls on
        // the same schedule.
        if (countOfAllSteps < k3 + k1) {
            H_GasDownHole = (3500f * _liquidVolume * countOfAllSteps) / (27f * (k3 + k1));
        } else if (countOfAllSteps < (3500f * _liquidVolume * overalSpeed) / (60f * QTotal) + k3 + k1) {
            H_GasDownHole = ((3500f * _liquidVolume) - (60f * QTotal * (countOfAllSteps - k1 - k3)) / (overalSpeed)) / 27f;
        } else {
            H_GasDownHole = 0f;
        }

        K = _oldLiquidDensity * 0.1f * (H_OK - H_2 - H_ytok) + _newLiquidDensity * 0.1f * H_ytok;
        _K.text = $"K={K}";
        _Hytok.text = $"Hуток={H_ytok}";
        _Hgas.text = $"Hгаза={H_2}";

        Debug_HGas2.text = $"Hгаза2={H_GasDownHole}";

        _weakPlastPressure = _pressureZatrub.CurrentValue + K;
    }

    /// <summary>
    /// Has no IsSupervisor or pause gate. It uses H_GasDownHole and H_ytkp as left by the
    /// weak-formation and annulus calculations. E.g. depth 2000, H_GasDownHole 100, H_ytkp 500,
    /// densities 1.2 and 1.4 give 0.12×1400 + 0.14×500 = 168 + 70 = 238.
    /// </summary>
    private void CalculateDownHolePressure() {
        _downHolePressure = _oldLiquidDensity * 0.1f
            * (_wellDepth - H_GasDownHole - H_ytkp)
            + _newLiquidDensity * 0.1f * H_ytkp;
    }

    /// <summary>
    /// Compared against _hydroFracturingPressure in CheckPressures each frame.
    /// </summary>
    private float _weakPlastPressure;
    public float WeakPlastPressure => _weakPlastPressure;
    #endregion
}
