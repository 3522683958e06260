/*
 * Scores a trainee's drilling procedure by reading the state of scene controls (throttles, gauges,
 * preventers, pumps, winch, menu values, signal and input triggers) into public point properties
 * and adding them up. Callers invoke the public Check methods as the trainee acts. Almost every
 * check returns at once for a supervisor, and most are gated on the pump logic's indirect-sign and
 * direct-sign flags, so each step is graded only during its own phase. Private flags shared
 * between methods freeze earlier grades once a later event happens: _waitStep5Checked,
 * _isIndirectReportSended, _isDirectReportSended and _isSoftFailed. CheckSendReportDirect, Final
 * or GetSumOfPoints ends the run by settling unchecked items and totalling the points.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DrillingCheckList : MonoBehaviour
{
    /// <summary>
    /// Target values the trainee is graded against: pump speeds, axial load and rotation speed.
    /// Also the 1-based throttle number, and CloseParameter, which selects the 0 or 1 branch in the
    /// throttle and Step10 checks and indexes _hardSoftTrigger.
    /// </summary>
    [SerializeField]
    private Conditions _conditions;

    /// <summary>
    /// Indexed by _conditions.Throttle - 1, so the list must hold at least that many throttles, and
    /// Throttle must be 1 or more.
    /// </summary>
    [SerializeField]
    private List<RadialController> _throttles;

    [SerializeField]
    private PressureBattery _batteryPressure;

    [SerializeField]
    private PressureManifold _manifoldPressure;

    [SerializeField]
    private PressurePVO _pugPressure;

    [SerializeField]
    private RadialController _airPressure;

    /// <summary>
    /// Read at indexes 0 to 4 in CheckPVO, so at least five preventers are needed. Indexes 0, 1 and
    /// 2 feed PVOPug, PVOPPGTrub and PVOPPGGluh; indexes 3 and 4 feed PVOValve1 and PVOValve2.
    /// </summary>
    [SerializeField]
    private List<PreventerState> _pvo;

    [SerializeField]
    private SolutionLevelSignal _topLevelSignal;

    [SerializeField]
    private SolutionLevelSignal _bottomLevelSignal;

    /// <summary>
    /// When on, earns the ResetLevel point in CheckSignalling.
    /// </summary>
    [SerializeField]
    private Scenario_Trigger _resetLevelTrigger;

    [SerializeField]
    private SolutionConsumptionSignal _topSpeedSignal;

    [SerializeField]
    private SolutionConsumptionSignal _lowSpeedSignal;

    [SerializeField]
    private MenuValue _axialLoad;

    [SerializeField]
    private MenuValue _rotationSpeed;

    [SerializeField]
    private ToggleState _toggleRND;

    [SerializeField]
    private DrillingReport _drillingReport;

    [SerializeField]
    private SealingReport _sealingReport;

    [SerializeField]
    private MenuValue _fluidSpeedOut;

    [SerializeField]
    private Winch _winch;

    [SerializeField]
    private PumpMM _pump1;

    [SerializeField]
    private PumpMM _pump2;

    /// <summary>
    /// Its trigger, together with _mechanicalSpeedInput's trigger, decides IndirectParametresStep6.
    /// </summary>
    [SerializeField]
    private InputCheckClass _gasContentInput;

    [SerializeField]
    private InputCheckClass _mechanicalSpeedInput;

    /// <summary>
    /// Its on state is copied into NotGNVPStep6.
    /// </summary>
    [SerializeField]
    private Scenario_Trigger _technologicalSucksTrigger;

    [SerializeField]
    private InputCheckClass _pritokInput;

    [SerializeField]
    private InputCheckClass _rashodInput;

    [SerializeField]
    private TimeInput _timeInput;

    [SerializeField]
    private InputCheckClass _solutionDensityInput;

    [SerializeField]
    private InputCheckClass _trubPressureInput;

    [SerializeField]
    private InputCheckClass _zatrubPressureInput;

    [SerializeField]
    private InputCheckClass _wellDepthInput;

    /// <summary>
    /// _valve2 and PPGTrub are the two preventers whose open or closed order is graded in the
    /// Step10 checks when CloseParameter is 1.
    /// </summary>
    [SerializeField]
    private PreventerState _valve2;

    [SerializeField]
    private PreventerState PPGTrub;

    /// <summary>
    /// Indexed by _conditions.CloseParameter in CheckSealingStep12, so it needs an entry for every
    /// value CloseParameter can take.
    /// </summary>
    [SerializeField]
    private List<Scenario_Trigger> _hardSoftTrigger;

    /// <summary>
    /// Receives the final total from Final.
    /// </summary>
    [SerializeField]
    private Scenarios.Report _report;

    /// <summary>
    /// Made non-interactable as soon as the score is settled by Final or GetSumOfPoints.
    /// </summary>
    [SerializeField]
    private Button _endButton;

    /// <summary>
    /// Supplies the phase flags IsIndirectSignDetected and IsDirectSignDetected, plus
    /// IsManifoldFull and IsWellSealed, which gate most of the checks below.
    /// </summary>
    [SerializeField]
    private PumpsLogic _pumpLogic;

    /// <summary>
    /// Each point property is added into SumOfPoints. Most are 0, 1 or 2, or steps of 0.5.
    /// RotorStep7 and AxialLoadStep7 can become -1, which takes a point off the total and also
    /// stops them from being regraded.
    /// </summary>
    public int DischargeLine1 { get; set; }
    public int DischargeLine2 { get; set; }
    /// <summary>
    /// Starts at 1, but Final and GetSumOfPoints zero it while IsManifoldLineChecked is false.
    /// </summary>
    public int ManifoldLine { get; set; } = 1;
    public int ThrottlePosition { get; set; }
    public float PressurePVO { get; set; }
    public float PVOPug { get; set; }
    public float PVOPPGTrub { get; set; }
    public float PVOPPGGluh { get; set; }
    public float PVOValve1 { get; set; }
    public float PVOValve2 { get; set; }
    public int SolutionLevelSignal { get; set; }
    public int SolutionSpeedSignal { get; set; }
    public int ResetLevel { get; set; }
    /// <summary>
    /// Both pump points start at 1 and can only drop to 0, either in CheckPumps or when the score
    /// is settled without CheckPumps having run.
    /// </summary>
    public int Pump1 { get; set; } = 1;
    public int Pump2 { get; set; } = 1;
    public int RotorStep3 { get; set; }
    public int AxialLoadStep3 { get; set; }
    public int RNDStep3 { get; set; }
    public float RegistrationParametres { get; set; }
    public float RegistrationPressures { get; set; }
    /// <summary>
    /// Starts at 1, but settling zeroes it unless IsPumpsStep7Checked is set and an indirect sign
    /// was detected.
    /// </summary>
    public int PumpsStep7 { get; set; } = 1;
    public int AxialLoadStep5 { get; set; }
    public int RotorStep5 { get; set; }
    public int PumpsStep5 { get; set; }
    public int WaitStep5 { get; set; }
    public int IndirectStep6 { get; set; }
    public int IndirectParametresStep6 { get; set; }
    public int NotGNVPStep6 { get; set; }
    public int SendReportStep6 { get; set; }
    public int RotorStep7 { get; set; }
    public int AxialLoadStep7 { get; set; }
    public int RNDStep7 { get; set; }
    public int AxialLoadStep8 { get; set; }
    public int RotorStep8 { get; set; }
    public int PumpsStep8 { get; set; }
    public int BlowOutStep8 { get; set; }
    public int PUGStep10 { get; set; }
    public int PPGTrubStep10 { get; set; }
    public int ValveStep10 { get; set; }
    public int ThrottleStep10 { get; set; }
    public int FluidSpeedStep12 { get; set; }
    public int FluidVolumeStep12 { get; set; }
    public int TimeStep12 { get; set; }
    public int PTrubStep12 { get; set; }
    public int PZatrubStep12 { get; set; }
    public int FluidDensityStep12 { get; set; }
    public int ReportSendedStep12 { get; set; }
    public int WellDepthStep12 { get; set; }
    /// <summary>
    /// When true, every check returns without changing any point and GetSumOfPoints returns 0, so
    /// Final produces no report for a supervisor.
    /// </summary>
    public bool IsSupervisor { get; set; }

    /// <summary>
    /// Makes CheckPreparingDrilling run its grading only once. CheckPressures adds to PressurePVO,
    /// so a second pass would count the gauges again.
    /// </summary>
    private bool _isPreparingDrillingChecked;
    /// <summary>
    /// Set once axial load first goes above zero. After that, CheckSignalling no longer regrades
    /// the alarm setup.
    /// </summary>
    private bool _isSignallingChecked;

    /// <summary>
    /// Grades throttle position, gauge pressures and preventer states in a single pass. Later calls
    /// do nothing.
    /// </summary>
    public void CheckPreparingDrilling()
    {
        if (_isPreparingDrillingChecked)
        {
            return;
        }

        CheckThrottles();
        CheckPressures();
        CheckPVO();

        _isPreparingDrillingChecked = true;
    }

    /// <summary>
    /// A pump keeps its point only if the manifold is full, the pump is on and its speed is less
    /// than 5 away from the target. For example, with a target of 60, a speed of 64 keeps the point
    /// and 65 loses it. The method also grades PumpsStep7, marks both checks done so settling keeps
    /// these grades, and then grades the alarm signalling.
    /// </summary>
    public void CheckPumps()
    {
        if (IsSupervisor)
        {
            return;
        }

        if (!_pumpLogic.IsManifoldFull)
        {
            Pump1 = 0;
            Pump2 = 0;
        }

        if (!_pump1.IsOn ||
            Mathf.Abs(_pump1.Speed - _conditions.Pump1Speed) >= 5)
        {
            Pump1 = 0;
        }

        if (!_pump2.IsOn ||
            Mathf.Abs(_pump2.Speed - _conditions.Pump2Speed) >= 5)
        {
            Pump2 = 0;
        }
        
        IsManioldPumpingChecked = true;

        // PumpsStep7 gives 2 when both pumps are on and both are within 5 of their targets, 1 when
        // both are on but off target, and 0 when either pump is off.
        if (_pump1.IsOn && _pump2.IsOn)
        {
            if (Mathf.Abs(_pump1.Speed - _conditions.Pump1Speed) <= 5 &&
            Mathf.Abs(_pump2.Speed - _conditions.Pump2Speed) <= 5)
            {
                PumpsStep7 = 2;
            }
            else
            {
                PumpsStep7 = 1;
            }
        }
        else
        {
            PumpsStep7 = 0;
        }

        IsPumpsStep7Checked = true;

        // The signalling grade is taken as pumping starts. It keeps updating on each call until
        // the first positive axial load sets _isSignallingChecked.
        CheckSignalling();
    }

    /// <summary>
    /// With CloseParameter 0 the configured throttle must be closed, meaning below 0.5. Otherwise
    /// it must be between 25 and 75 inclusive: for example, 50 scores 1 and 80 scores 0.
    /// </summary>
    private void CheckThrottles()
    {
        if (IsSupervisor)
        {
            return;
        }

        if (_conditions.CloseParameter == 0)
        {
            if (_throttles[_conditions.Throttle - 1].currentValue < 0.5f)
            {
                ThrottlePosition = 1;
            }
            else
            {
                ThrottlePosition = 0;
            }
        }
        else
        {
            if (_throttles[_conditions.Throttle - 1].currentValue >= 25 && _throttles[_conditions.Throttle - 1].currentValue <= 75)
            {
                ThrottlePosition = 1;
            }
            else
            {
                ThrottlePosition = 0;
            }
        }
    }

    /// <summary>
    /// Each of the four gauges adds 0.5 when its reading is inside its inclusive band, so one call
    /// adds at most 2. For example, battery 210 and air 9 with the other two gauges out of band add
    /// 1.0.
    /// </summary>
    private void CheckPressures()
    {
        if (IsSupervisor)
        {
            return;
        }

        if (_batteryPressure.CurrentValue >= 205 && _batteryPressure.CurrentValue <= 215)
        {
            PressurePVO += 0.5f;
        }

        if (_manifoldPressure.CurrentValue >= 100 && _manifoldPressure.CurrentValue <= 110)
        {
            PressurePVO += 0.5f;
        }

        if (_pugPressure.CurrentValue >= 34 && _pugPressure.CurrentValue <= 110)
        {
            PressurePVO += 0.5f;
        }

        if (_airPressure.currentValue >= 8 && _airPressure.currentValue <= 10)
        {
            PressurePVO += 0.5f;
        }
    }

    /// <summary>
    /// The two valves at indexes 3 and 4 score 0.5 when closed; the preventers at indexes 0 to 2
    /// score 0.5 when open. Points are only ever raised to 0.5 here, and an item already below -0.5
    /// is left unchanged.
    /// </summary>
    private void CheckPVO()
    {
        if (IsSupervisor)
        {
            return;
        }

        if (!_pvo[4].IsOpen)
        {
            PVOValve2 = 0.5f;
        }

        if (!_pvo[3].IsOpen)
        {
            PVOValve1 = 0.5f;
        }

        if (_pvo[2].IsOpen && PVOPPGGluh >= -0.5f)
        {
            PVOPPGGluh = 0.5f;
        }

        if (_pvo[1].IsOpen && PVOPPGTrub >= -0.5f)
        {
            PVOPPGTrub = 0.5f;
        }

        if (_pvo[0].IsOpen && PVOPug >= -0.5f)
        {
            PVOPug = 0.5f;
        }
    }

    /// <summary>
    /// Level and speed signals each score 2 when both of their triggers are on, 1 when both signals
    /// are merely installed, and 0 otherwise. ResetLevel is raised to 1 here and never cleared.
    /// </summary>
    private void CheckSignalling()
    {
        if (IsSupervisor)
        {
            return;
        }

        if (_isSignallingChecked)
        {
            return;
        }

        if (_resetLevelTrigger.on)
        {
            ResetLevel = 1;
        }

        if (_topLevelSignal._Trigger.on &&
            _bottomLevelSignal._Trigger.on)
        {
            SolutionLevelSignal = 2;
        }
        else
        {
            if (_topLevelSignal.IsTopSignalInstalled &&
                _bottomLevelSignal.IsLowSignalInstalled)
            {
                SolutionLevelSignal = 1;
            }
            else
            {
                SolutionLevelSignal = 0;
            }
        }

        if (_topSpeedSignal._Trigger.on &&
            _lowSpeedSignal._Trigger.on)
        {
            SolutionSpeedSignal = 2;
        }
        else
        {
            if (_topSpeedSignal.IsUpSignalInstalled &&
                _lowSpeedSignal.IsDownSignalInstalled)
            {
                SolutionSpeedSignal = 1;
            }
            else
            {
                SolutionSpeedSignal = 0;
            }
        }
    }

    /// <summary>
    /// Grades the drilling start. It returns once an indirect sign is detected, which freezes these
    /// values from then on. The results are also copied into the Step7 properties as their starting
    /// grades.
    /// </summary>
    public void CheckStep3()
    {
        if (IsSupervisor)
        {
            return;
        }

        if (_pumpLogic.IsIndirectSignDetected)
        {
            return;
        }

        // The first positive load closes signalling grading for the rest of the run.
        if (_axialLoad.Value > 0)
        {
            _isSignallingChecked = true;
        }

        float absLoad = Mathf.Abs(_axialLoad.Value - _conditions.AxialLoad);

        // Load within 1 of the target scores 2, any other positive load 1, and zero load 0. For
        // example, with a target of 10, a load of 10.8 gives 2 and 12 gives 1. A value of -1 is
        // left untouched.
        if (AxialLoadStep3 != -1)
        {
            if (absLoad <= 1)
            {
                AxialLoadStep3 = 2;
            }
            else if (_axialLoad.Value > 0)
            {
                AxialLoadStep3 = 1;
            }
            else
            {
                AxialLoadStep3 = 0;
            }

            AxialLoadStep7 = AxialLoadStep3;
        }

        // Rotation uses a wider tolerance of 10. For example, with a target of 60, a speed of 68
        // gives 2 and 75 gives 1.
        float absRot = Mathf.Abs(_rotationSpeed.Value - _conditions.RotationSpeed);

        if (RotorStep3 != -1)
        {
            if (absRot <= 10)
            {
                RotorStep3 = 2;
            }
            else if (_rotationSpeed.Value > 0)
            {
                RotorStep3 = 1;
            }
            else
            {
                RotorStep3 = 0;
            }

            RotorStep7 = RotorStep3;
        }

        // RNDStep3 reuses the load deviation, but only while the toggle is on; otherwise it is 0.
        if (_toggleRND.IsOn)
        {
            if (absLoad <= 1)
            {
                RNDStep3 = 2;
            }
            else if (_axialLoad.Value > 0)
            {
                RNDStep3 = 1;
            }
            else
            {
                RNDStep3 = 0;
            }
        }
        else
        {
            RNDStep3 = 0;
        }

        RNDStep7 = RNDStep3;
    }

    /// <summary>
    /// Counts how many log rows have each column filled. Five or more rows earn 1 point per column
    /// and one to four rows earn 0.5, so at most 4 points. For example, counts of 6, 2, 0 and 5
    /// give 2.5. Each call counts afresh, so settling twice gives the same total.
    /// </summary>
    public void CheckRegistrationParametres()
    {
        if (IsSupervisor)
        {
            return;
        }

        RegistrationParametres = 0;

        int gasContRecordAmount = _drillingReport.SumOfGasContent();
        int mechSpeedRecordAmount = _drillingReport.SumOfMechSpeed();
        int fluidLevelRecordAmount = _drillingReport.SumOfFluidLevel();
        int fluidSpeedRecordAmount = _drillingReport.SumOfFluidSpeed();

        if (gasContRecordAmount >= 5)
        {
            RegistrationParametres += 1;
        }
        else if (gasContRecordAmount >= 1)
        {
            RegistrationParametres += 0.5f;
        }

        if (mechSpeedRecordAmount >= 5)
        {
            RegistrationParametres += 1;
        }
        else if (mechSpeedRecordAmount >= 1)
        {
            RegistrationParametres += 0.5f;
        }

        if (fluidLevelRecordAmount >= 5)
        {
            RegistrationParametres += 1;
        }
        else if (fluidLevelRecordAmount >= 1)
        {
            RegistrationParametres += 0.5f;
        }

        if (fluidSpeedRecordAmount >= 5)
        {
            RegistrationParametres += 1;
        }
        else if (fluidSpeedRecordAmount >= 1)
        {
            RegistrationParametres += 0.5f;
        }
    }

    /// <summary>
    /// Same idea for the sealing log, using a threshold of 7 rows: 7 or more earn 3 per column and
    /// 1 to 6 earn 1.5, up to 6.
    /// </summary>
    public void CheckRegistrationPressures()
    {
        if (IsSupervisor)
        {
            return;
        }

        RegistrationPressures = 0;

        int dischargePressureRecordAmount = _sealingReport.SumOfDischargePressure();
        int annularPressureRecordAmount = _sealingReport.SumOfAnnularPressure();
        
        if (dischargePressureRecordAmount >= 7)
        {
            RegistrationPressures += 3;
        }
        else if (dischargePressureRecordAmount >= 1)
        {
            RegistrationPressures += 1.5f;
        }

        if (annularPressureRecordAmount >= 7)
        {
            RegistrationPressures += 3;
        }
        else if (annularPressureRecordAmount >= 1)
        {
            RegistrationPressures += 1.5f;
        }
    }

    /// <summary>
    /// Step5 items are graded only after an indirect sign and before a direct one, before the
    /// indirect report is sent, and before WaitStep5 has been locked. This checks that the winch
    /// lamp is on.
    /// </summary>
    public void CheckAxialLoadStep5()
    {
        if (IsSupervisor)
        {
            return;
        }

        if (_isIndirectReportSended ||
            !_pumpLogic.IsIndirectSignDetected ||
            _pumpLogic.IsDirectSignDetected ||
            _waitStep5Checked)
        {
            return;
        }

        if (_winch.IsLampOn)
        {
            AxialLoadStep5 = 1;
        }
        else
        {
            AxialLoadStep5 = 0;
        }
    }

    /// <summary>
    /// Grading applies only after the axial-load point has been earned, so the order is lift first,
    /// then stop rotation. A rotation below 0.2 counts as stopped.
    /// </summary>
    public void CheckRotorStep5()
    {
        if (IsSupervisor)
        {
            return;
        }

        if (_isIndirectReportSended ||
            !_pumpLogic.IsIndirectSignDetected ||
            _pumpLogic.IsDirectSignDetected ||
            _waitStep5Checked)
        {
            return;
        }

        if (AxialLoadStep5 == 0)
        {
            return;
        }

        if (_rotationSpeed.Value < 0.2f)
        {
            RotorStep5 = 1;
        }
        else
        {
            RotorStep5 = 0;
        }
    }

    /// <summary>
    /// Requires both earlier Step5 points, then checks that both pumps are off.
    /// </summary>
    public void CheckPumpsStep5()
    {
        if (IsSupervisor)
        {
            return;
        }

        if (_isIndirectReportSended ||
            !_pumpLogic.IsIndirectSignDetected ||
            _pumpLogic.IsDirectSignDetected ||
            _waitStep5Checked)
        {
            return;
        }

        if (AxialLoadStep5 == 0 ||
            RotorStep5 == 0)
        {
            return;
        }

        if (!_pump1.IsOn && !_pump2.IsOn)
        {
            PumpsStep5 = 1;
        }
        else
        {
            PumpsStep5 = 0;
        }
    }

    /// <summary>
    /// Every Step6 check first grades WaitStep5. That locks WaitStep5 and all other Step5 grading,
    /// so the trainee's first Step6 action ends Step5.
    /// </summary>
    public void CheckIndirectStep6()
    {
        if (IsSupervisor)
        {
            return;
        }

        if (_isIndirectReportSended ||
            !_pumpLogic.IsIndirectSignDetected ||
            _pumpLogic.IsDirectSignDetected)
        {
            return;
        }

        CheckWaitStep5();

        IndirectStep6 = 1;
    }

    public void CheckIndirectParametresStep6()
    {
        if (IsSupervisor)
        {
            return;
        }

        if (_isIndirectReportSended ||
            !_pumpLogic.IsIndirectSignDetected ||
            _pumpLogic.IsDirectSignDetected)
        {
            return;
        }

        // Needs both the gas-content and mechanical-speed input triggers to be on.
        CheckWaitStep5();

        if (_gasContentInput._Trigger.on &&
            _mechanicalSpeedInput._Trigger.on)
        {
            IndirectParametresStep6 = 1;
        }
        else
        {
            IndirectParametresStep6 = 0;
        }
    }

    public void CheckNotGNVPStep6()
    {
        if (IsSupervisor)
        {
            return;
        }

        if (_isIndirectReportSended ||
            !_pumpLogic.IsIndirectSignDetected ||
            _pumpLogic.IsDirectSignDetected)
        {
            return;
        }

        CheckWaitStep5();

        NotGNVPStep6 = _technologicalSucksTrigger.on ? 1 : 0;
    }

    /// <summary>
    /// Sets _isIndirectReportSended, which closes every Step5 and Step6 check for the rest of the
    /// run.
    /// </summary>
    public void CheckSendReportStep6()
    {
        if (IsSupervisor)
        {
            return;
        }

        if (_isIndirectReportSended ||
            !_pumpLogic.IsIndirectSignDetected ||
            _pumpLogic.IsDirectSignDetected)
        {
            return;
        }

        CheckWaitStep5();

        SendReportStep6 = 1;

        _isIndirectReportSended = true;
    }

    /// <summary>
    /// Earns 1 when the outgoing fluid speed is at most 0.01 at the moment of the first Step6
    /// action. After that, _waitStep5Checked keeps this grade.
    /// </summary>
    private void CheckWaitStep5()
    {
        if (IsSupervisor)
        {
            return;
        }

        if (_isIndirectReportSended ||
            !_pumpLogic.IsIndirectSignDetected ||
            _pumpLogic.IsDirectSignDetected ||
            _waitStep5Checked)
        {
            return;
        }

        if (_fluidSpeedOut.Value <= 0.01f)
        {
            WaitStep5 = 1;
        }
        else
        {
            WaitStep5 = 0;
        }

        _waitStep5Checked = true;
    }

    /// <summary>
    /// Regrades PumpsStep7 during the indirect phase, using the same rules as CheckPumps. It stops
    /// once a direct sign appears.
    /// </summary>
    public void CheckPumpsStep7()
    {
        if (IsSupervisor)
        {
            return;
        }

        if (!_pumpLogic.IsIndirectSignDetected ||
            _pumpLogic.IsDirectSignDetected)
        {
            return;
        }

        if (_pump1.IsOn && _pump2.IsOn)
        {
            if (Mathf.Abs(_pump1.Speed - _conditions.Pump1Speed) <= 5 &&
            Mathf.Abs(_pump2.Speed - _conditions.Pump2Speed) <= 5)
            {
                PumpsStep7 = 2;
            }
            else
            {
                PumpsStep7 = 1;
            }
        }
        else
        {
            PumpsStep7 = 0;
        }

        IsPumpsStep7Checked = true;
    }

    /// <summary>
    /// If either pump is off, RotorStep7 becomes -1 for good: the guard below skips regrading it,
    /// and CheckStep3 no longer runs in this phase. While the value is not -1, it is graded with
    /// the same tolerance of 10 as in Step3.
    /// </summary>
    public void CheckRotorStep7()
    {
        if (IsSupervisor)
        {
            return;
        }

        if (!_pumpLogic.IsIndirectSignDetected ||
            _pumpLogic.IsDirectSignDetected)
        {
            return;
        }

        if (!_pump1.IsOn || !_pump2.IsOn)
        {
            RotorStep7 = -1;

            return;
        }

        if (RotorStep7 != -1)
        {
            if (Mathf.Abs(_rotationSpeed.Value - _conditions.RotationSpeed) <= 10)
            {
                RotorStep7 = 2;
            }
            else if (_rotationSpeed.Value > 0)
            {
                RotorStep7 = 1;
            }
            else
            {
                RotorStep7 = 0;
            }
        }
    }

    /// <summary>
    /// A load of 25 or more sets AxialLoadStep7 to -1 permanently. Below 25 it is graded as in
    /// Step3. RNDStep7 is regraded from the same deviation whenever the toggle is on.
    /// </summary>
    public void CheckAxialLoadStep7()
    {
        if (IsSupervisor)
        {
            return;
        }

        if (!_pumpLogic.IsIndirectSignDetected ||
            _pumpLogic.IsDirectSignDetected)
        {
            return;
        }

        // A positive load here also ends signalling grading.
        if (_axialLoad.Value > 0)
        {
            _isSignallingChecked = true;
        }

        float absLoad = Mathf.Abs(_axialLoad.Value - _conditions.AxialLoad);

        if (_axialLoad.Value < 25)
        {
            if (AxialLoadStep7 != -1)
            {
                if (absLoad <= 1)
                {
                    AxialLoadStep7 = 2;
                }
                else if (_axialLoad.Value > 0)
                {
                    AxialLoadStep7 = 1;
                }
                else
                {
                    AxialLoadStep7 = 0;
                }
            }
        }
        else
        {
            AxialLoadStep7 = -1;
        }


        if (_toggleRND.IsOn)
        {
            if (absLoad <= 1)
            {
                RNDStep7 = 2;
            }
            else if (_axialLoad.Value > 0)
            {
                RNDStep7 = 1;
            }
            else
            {
                RNDStep7 = 0;
            }
        }
        else
        {
            RNDStep7 = 0;
        }
    }

    /// <summary>
    /// Scores 2 while none of the three Step8 points has been earned. Otherwise it scores 1, unless
    /// the direct report has already been sent, in which case the current value is kept.
    /// </summary>
    public void CheckBlowOutStep8()
    {
        if (IsSupervisor)
        {
            return;
        }

        if (AxialLoadStep8 == 0 && RotorStep8 == 0 && PumpsStep8 == 0)
        {
            BlowOutStep8 = 2;
        }
        else
        {
            if (!_isDirectReportSended)
            {
                BlowOutStep8 = 1;
            }
        }
    }

    /// <summary>
    /// Step8 items are graded only after a direct sign and before the direct report is sent. This
    /// checks the winch lamp.
    /// </summary>
    public void CheckAxialLoadStep8()
    {
        if (IsSupervisor)
        {
            return;
        }

        if (_isDirectReportSended ||
            !_pumpLogic.IsDirectSignDetected)
        {
            return;
        }

        if (_winch.IsLampOn)
        {
            AxialLoadStep8 = 1;
        }
        else
        {
            AxialLoadStep8 = 0;
        }
    }

    /// <summary>
    /// Requires the Step8 load point first; a rotation below 0.2 counts as stopped.
    /// </summary>
    public void CheckRotorStep8()
    {
        if (IsSupervisor)
        {
            return;
        }

        if (_isDirectReportSended ||
            !_pumpLogic.IsDirectSignDetected)
        {
            return;
        }

        if (AxialLoadStep8 == 0)
        {
            return;
        }

        if (_rotationSpeed.Value < 0.2f)
        {
            RotorStep8 = 1;
        }
        else
        {
            RotorStep8 = 0;
        }
    }

    /// <summary>
    /// Requires both earlier Step8 points, then checks that both pumps are off.
    /// </summary>
    public void CheckPumpsStep8()
    {
        if (IsSupervisor)
        {
            return;
        }

        if (_isDirectReportSended ||
            !_pumpLogic.IsDirectSignDetected)
        {
            return;
        }

        if (AxialLoadStep8 == 0 ||
            RotorStep8 == 0)
        {
            return;
        }

        if (!_pump1.IsOn && !_pump2.IsOn)
        {
            PumpsStep8 = 1;
        }
        else
        {
            PumpsStep8 = 0;
        }
    }

    /// <summary>
    /// With CloseParameter 0 the point is always given. Otherwise _valve2 and PPGTrub must both be
    /// open, and a failure sets _isSoftFailed.
    /// </summary>
    public void CheckPUGStep10()
    {
        if (IsSupervisor)
        {
            return;
        }

        if (!_pumpLogic.IsDirectSignDetected)
        {
            return;
        }

        if (_conditions.CloseParameter == 0)
        {
            PUGStep10 = 1;
        }
        else
        {
            if (_valve2.IsOpen && PPGTrub.IsOpen)
            {
                PUGStep10 = 1;
            }
            else
            {
                PUGStep10 = 0;
                _isSoftFailed = true;
            }
        }

        // Once _isSoftFailed is set, it is never cleared in this class. Every later Step10 check
        // then zeroes all four Step10 points, except that a ThrottleStep10 of -1 is kept.
        if (_isSoftFailed)
        {
            ThrottleStep10 = ThrottleStep10 == -1 ? -1 : 0;
            ValveStep10 = 0;
            PPGTrubStep10 = 0;
            PUGStep10 = 0;
        }
    }

    /// <summary>
    /// With CloseParameter 1 this requires _valve2 open, PPGTrub closed and PUGStep10 already at 1,
    /// which means PPGTrub may be closed only after the PUG check has passed. When PPGTrub reads
    /// closed, DisableButtons is called on it.
    /// </summary>
    public void CheckPPGStep10()
    {
        if (IsSupervisor)
        {
            return;
        }

        if (!_pumpLogic.IsDirectSignDetected)
        {
            return;
        }
        
        if (_conditions.CloseParameter == 0)
        {
            PPGTrubStep10 = 1;
        }
        else
        {
            if (_valve2.IsOpen && !PPGTrub.IsOpen && PUGStep10 == 1)
            {
                PPGTrubStep10 = 1;
            }
            else
            {
                _isSoftFailed = true;
                PPGTrubStep10 = 0;
            }
        }

        if (!PPGTrub.IsOpen)
        {
            PPGTrub.DisableButtons();
        }

        // The throttle is regraded after each valve action so that a soft failure can also zero
        // it.
        CheckThrottleStep10();

        if (_isSoftFailed)
        {
            ThrottleStep10 = ThrottleStep10 == -1 ? -1 : 0;
            ValveStep10 = 0;
            PPGTrubStep10 = 0;
            PUGStep10 = 0;
        }
    }

    /// <summary>
    /// With CloseParameter 1 this requires both PPGTrub and _valve2 open at the time of the check.
    /// _valve2 gets DisableButtons once it reads open.
    /// </summary>
    public void CheckValveStep10()
    {
        if (IsSupervisor)
        {
            return;
        }

        if (!_pumpLogic.IsDirectSignDetected)
        {
            return;
        }
        
        if (_conditions.CloseParameter == 0)
        {
            ValveStep10 = 1;
        }
        else
        {
            if (PPGTrub.IsOpen && _valve2.IsOpen)
            {
                ValveStep10 = 1;
            }
            else
            {
                _isSoftFailed = true;
                ValveStep10 = 0;
            }
        }

        CheckThrottleStep10();

        if (_isSoftFailed)
        {
            ThrottleStep10 = ThrottleStep10 == -1 ? -1 : 0;
            ValveStep10 = 0;
            PPGTrubStep10 = 0;
            PUGStep10 = 0;
        }

        if (_valve2.IsOpen)
        {
            _valve2.DisableButtons();
        }
    }

    /// <summary>
    /// Applies only when CloseParameter is 1. A closed throttle, meaning below 0.5, scores 1. If it
    /// is closed while _valve2 is shut, PPGTrub is open or PUGStep10 is 0, the soft-fail flag is
    /// set and all four Step10 points are zeroed. Any other CloseParameter sets -1, which
    /// SumOfPoints never adds.
    /// </summary>
    public void CheckThrottleStep10()
    {
        if (IsSupervisor)
        {
            return;
        }

        if (!_pumpLogic.IsDirectSignDetected)
        {
            return;
        }
        
        if (_conditions.CloseParameter == 1)
        {
            if (!_valve2.IsOpen || PPGTrub.IsOpen || PUGStep10 == 0)
            {
                if (_throttles[_conditions.Throttle - 1].currentValue < 0.5f)
                {
                    _isSoftFailed = true;
                }
            }

            if (_throttles[_conditions.Throttle - 1].currentValue < 0.5f)
            {
                ThrottleStep10 = 1;
            }
            else
            {
                ThrottleStep10 = 0;
            }

            if (_isSoftFailed)
            {
                ThrottleStep10 = 0;
                ValveStep10 = 0;
                PPGTrubStep10 = 0;
                PUGStep10 = 0;
            }
        }
        else
        {
            ThrottleStep10 = -1;
        }
        

    }

    /// <summary>
    /// Each point is raised to 1 when its input trigger is on and is never cleared here.
    /// </summary>
    public void CheckDirectStep12()
    {
        if (IsSupervisor)
        {
            return;
        }

        if (_rashodInput._Trigger.on)
        {
            FluidSpeedStep12 = 1;
        }

        if (_pritokInput._Trigger.on)
        {
            FluidVolumeStep12 = 1;
        }

        if (_timeInput._Trigger.on)
        {
            TimeStep12 = 1;
        }
    }

    /// <summary>
    /// Points count only if the trigger selected by CloseParameter is on; otherwise all four
    /// sealing-entry points are reset to 0.
    /// </summary>
    public void CheckSealingStep12()
    {
        if (IsSupervisor)
        {
            return;
        }

        if(_hardSoftTrigger[_conditions.CloseParameter].on)
        {
            if (_wellDepthInput._Trigger.on)
            {
                WellDepthStep12 = 1;
            }

            if (_trubPressureInput._Trigger.on)
            {
                PTrubStep12 = 1;
            }

            if (_zatrubPressureInput._Trigger.on)
            {
                PZatrubStep12 = 1;
            }

            if (_solutionDensityInput._Trigger.on)
            {
                FluidDensityStep12 = 1;
            }
        }
        else
        {
            WellDepthStep12 = 0;
            PTrubStep12 = 0;
            PZatrubStep12 = 0;
            FluidDensityStep12 = 0;
        }
    }

    /// <summary>
    /// Runs only after a direct sign, with PPGTrub closed and the well sealed. It grades the Step12
    /// entries and then settles and reports the score. _isDirectReportSended is set afterwards,
    /// which freezes the Step8 and BlowOut grading.
    /// </summary>
    public void CheckSendReportDirect()
    {
        if (IsSupervisor)
        {
            return;
        }

        if (!_pumpLogic.IsDirectSignDetected ||
            PPGTrub.IsOpen ||
            !_pumpLogic.IsWellSealed)
        {
            return;
        }

        ReportSendedStep12 = 1;

        CheckDirectStep12();
        CheckSealingStep12();

        Final();

        _isDirectReportSended = true;
    }

    /// <summary>
    /// Disables the end button, adds the logging points, zeroes the items whose checks never ran,
    /// and passes the total to the report.
    /// </summary>
    public void Final()
    {
        if (IsSupervisor)
        {
            return;
        }

        _endButton.interactable = false;

        CheckRegistrationParametres();
        CheckRegistrationPressures();

        if (!IsManifoldLineChecked)
        {
            ManifoldLine = 0;
        }

        if (!IsManioldPumpingChecked)
        {
            Pump1 = 0;
            Pump2 = 0;
        }

        if (!IsPumpsStep7Checked || !_pumpLogic.IsIndirectSignDetected)
        {
            PumpsStep7 = 0;
        }

        _report.GenerateReport(SumOfPoints(), false, "");
    }

    /// <summary>
    /// Performs the same settling as Final but returns the total instead of generating a report.
    /// </summary>
    public float GetSumOfPoints()
    {
        if (IsSupervisor)
        {
            return 0;
        }

        _endButton.interactable = false;

        CheckRegistrationParametres();
        CheckRegistrationPressures();

        if (!IsManifoldLineChecked)
        {
            ManifoldLine = 0;
        }

        if (!IsManioldPumpingChecked)
        {
            Pump1 = 0;
            Pump2 = 0;
        }

        if (!IsPumpsStep7Checked || !_pumpLogic.IsIndirectSignDetected)
        {
            PumpsStep7 = 0;
        }

        return SumOfPoints();
    }

    /// <summary>
    /// Adds every point property together. ThrottleStep10 is included only when CloseParameter is
    /// 1, so its -1 marker from the other close mode never reaches the total.
    /// </summary>
    private float SumOfPoints()
    {
        var res = DischargeLine1 + DischargeLine2 + ManifoldLine + ThrottlePosition + PressurePVO +
            PVOPug + PVOPPGGluh + PVOPPGTrub + PVOValve1 + PVOValve2 + Pump1 + Pump2 + SolutionLevelSignal +
            SolutionSpeedSignal + ResetLevel + RotorStep3 + AxialLoadStep3 + RNDStep3 + RegistrationParametres +
            RegistrationParametres + RegistrationPressures + AxialLoadStep5 +
            RotorStep5 + PumpsStep5 + WaitStep5 + IndirectStep6 + IndirectParametresStep6 + NotGNVPStep6 +
                SendReportStep6 + PumpsStep7 + RotorStep7 + AxialLoadStep7 + RNDStep7 + AxialLoadStep8 + RotorStep8 +
                PumpsStep8 + BlowOutStep8 + PUGStep10 + PPGTrubStep10 + ValveStep10 + FluidSpeedStep12 +
                FluidVolumeStep12 + TimeStep12 + PTrubStep12 + PZatrubStep12 + FluidDensityStep12 +
                ReportSendedStep12 + WellDepthStep12;

        if (_conditions.CloseParameter == 1)
        {
            res += ThrottleStep10;
        }

        return res;
    }

    /// <summary>
    /// Set by CheckSendReportDirect. From then on the Step8 grading is closed and BlowOutStep8
    /// keeps its current value.
    /// </summary>
    private bool _isDirectReportSended;
    private bool _isIndirectReportSended;
    /// <summary>
    /// Set by CheckWaitStep5 to lock WaitStep5, which also blocks the Step5 checks.
    /// </summary>
    private bool _waitStep5Checked;
    /// <summary>
    /// Never set in this class; settling zeroes ManifoldLine while it is false.
    /// </summary>
    public bool IsManifoldLineChecked;
    public bool IsManioldPumpingChecked;
    public bool IsPumpsStep7Checked = false;
    /// <summary>
    /// Set by any failed Step10 check and never reset, so one wrong step zeroes the whole Step10
    /// block.
    /// </summary>
    private bool _isSoftFailed = false;
}
