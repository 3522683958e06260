/*
 * Scores a supervisor drill and produces the final report. Scenario code and UI handlers set the
 * public score properties directly or through the Check methods, which read live state from the
 * pump logic, the two pumps, valve 2 and the throttles. TotalPoints adds every property, plus one
 * point per entry in two 20-slot formation-pressure lists. Only one report is ever generated:
 * Proval, ProvalDumpingList and Finish all test _isReportGenerated, so the first of them to run
 * decides the result. The reaction checks depend on order: throttle first, then valve, then
 * CheckMakeDecisionPumps, which closes the reaction window.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using Scenarios;
using TMPro;

public class SupervisorCheckList : MonoBehaviour
{
    [SerializeField] private Report _report;
    [SerializeField] private DampingListChecker _dampingListChecker;
    [SerializeField] private PumpsLogicSupervisor _pumpsLogic;
    [SerializeField] private List<PumpMM> _pumps;
    [SerializeField] private PreventerState _valve2;
    [SerializeField] private List<RadialController> _throttles;
    [SerializeField] private InputField _pipePressureInput;
    [SerializeField] private InputField _kpPressureInput;
    [SerializeField] private TMP_Text _pipePressure;
    [SerializeField] private TMP_Text _kpPressure;
    private ScenarioEditor _scenario;
    /// <summary>
    /// Start fills this list with twenty ones, and the failure paths zero them. TotalPoints walks
    /// this list's Count and indexes _weakPlastPressureControl with the same index, so that list
    /// must be at least as long.
    /// </summary>
    public List<int> _plastPressureControl;
    public List<int> _weakPlastPressureControl;
    /// <summary>
    /// Set by whichever report path runs first; after that, Proval, ProvalDumpingList and Finish do
    /// nothing.
    /// </summary>
    private bool _isReportGenerated;
    [SerializeField] private GameObject _acceptPressureDriller1;
    [SerializeField] private GameObject _acceptPressureDriller2;
    [SerializeField] private GameObject _acceptPressureDriller3;
    [SerializeField] private GameObject _acceptPressureDriller4;

    /// <summary>
    /// This flag and the next two are only ever set to true in this class, so a good reaction stays
    /// counted once it is seen.
    /// </summary>
    private bool _isThrottleReactionGood;
    private bool _isValveReactionGood;
    private bool _isPumpReactionGood;
    /// <summary>
    /// Latched by CheckMakeDecisionPumps; after that, the three decision checks ignore further
    /// calls.
    /// </summary>
    private bool _isReactionChecked;
    

    public void SetScenario(ScenarioEditor scenarioEditor)
    {
        _scenario = scenarioEditor;
    }
    
    //Меню расчета  глушения
    public float DumpingList { get; set; }
    public int DischargeLineValves { get; set; }
    /// <summary>
    /// Starts at one point. ProvalDumpingList zeroes it, and so does Proval when
    /// IsManifoldLineChecked is false.
    /// </summary>
    public int ManifoldLineValves { get; set; } = 1;
    
    //Инструкция для бурового расчета
    public int BrigadeInstructionDensity { get; set; }
    public int BrigadeInstructionPump1 { get; set; }
    public int BrigadeInstructionMAASP { get; set; }
    public int BrigadeInstructionPump2 { get; set; }
    public float BrigadeInstructionControl { get; set; }

    //Контроль за закачкой глушащим раствором
    public int SetLiquidDensity { get; set; }
    public int DisablePumpReaction { get; set; }
    public int CloseValveReaction { get; set; }
    public int MakeDecisionReaction { get; set; }

    public int ChooseMethod { get; set; }
    public int InputPressures { get; set; }
    public int Conclusion { get; set; }

    public bool IsManifoldLineChecked { get; set; }
    public bool IsReportSended { get; set; }

    /// <summary>
    /// Gives one point while _pumpsLogic.IsFullNewLiquid is true and resets to zero otherwise, so a
    /// later call can take the point back.
    /// </summary>
    public void CheckChooseMethodReport()
    {
        if (_pumpsLogic.IsFullNewLiquid)
        {
            ChooseMethod = 1;
        }
        else
        {
            ChooseMethod = 0;
        }
    }

    /// <summary>
    /// Two points only when both typed pressures and both displayed pressures parse as integers and
    /// the pairs match. Text such as "12.5" fails TryParse and scores zero.
    /// </summary>
    public void CheckInputPressures()
    {
        if (_pumpsLogic.IsFullNewLiquid)
        {
            if (int.TryParse(_pipePressureInput.text, out int pipeInput) && int.TryParse(_pipePressure.text, out int pipe) &&
                int.TryParse(_kpPressureInput.text, out int kpInput) && int.TryParse(_kpPressure.text, out int kp) &&
                pipeInput == pipe && kpInput == kp)
            {
                InputPressures = 2;
            }
            else
            {
                InputPressures = 0;
            }
        }
        else
        {
            InputPressures = 0;
        }
    }
    
    /// <summary>
    /// Driller variant of the pressure check: two points only when all four confirmation objects
    /// are active. It overwrites whatever CheckInputPressures stored.
    /// </summary>
    public void CheckInputPressuresDriller()
    {
        if (_pumpsLogic.IsFullNewLiquid)
        {
            if (_acceptPressureDriller1.activeSelf &&
                _acceptPressureDriller2.activeSelf &&
                _acceptPressureDriller3.activeSelf &&
                _acceptPressureDriller4.activeSelf)
            {
                InputPressures = 2;
            }
            else
            {
                InputPressures = 0;
            }
        }
        else
        {
            InputPressures = 0;
        }
    }

    /// <summary>
    /// number is the trainee's chosen conclusion. Choice 1 earns five points when SecondGasVolume
    /// is below 200, choice 2 earns five when it is 200 or more, and choice 3 always scores zero;
    /// any other number leaves Conclusion as it was. For example, with a volume of 150, choice 1
    /// gives 5 and choice 2 gives 0.
    /// </summary>
    public void CheckConclusion(int number)
    {
        if (!_pumpsLogic.IsFullNewLiquid)
        {
            Conclusion = 0;
            return;
        }
        if (number == 1)
        {
            if (_pumpsLogic.SecondGasVolume < 200)
            {
                Conclusion = 5;
            }
            else
            {
                Conclusion = 0;
            }
        }
        else if (number == 2)
        {
            if (_pumpsLogic.SecondGasVolume < 200)
            {
                Conclusion = 0;
            }
            else
            {
                Conclusion = 5;
            }
        }
        else if (number == 3)
        {
            Conclusion = 0;
        }
    }

    /// <summary>
    /// Two points once both pumps are off during the emergency. The score is never lowered here, so
    /// switching a pump back on later keeps it.
    /// </summary>
    public void CheckDisablePumpReaction()
    {
        if (_pumpsLogic.IsEmergencyStart)
        {   
            if (!_pumps[0].IsOnForCheckList && !_pumps[1].IsOnForCheckList)
            {
                DisablePumpReaction = 2;
            }
        }
    }

    /// <summary>
    /// Same latching rule, applied to valve 2 being closed.
    /// </summary>
    public void CheckCloseValveReaction()
    {
        if (_pumpsLogic.IsEmergencyStart)
        {
            if (!_valve2.IsOpen)
            {
                CloseValveReaction = 2;
            }
        }
    }

    /// <summary>
    /// Ignored until IsFullNewLiquid is true. Setting IsReportSended before Finish stops Finish
    /// from wiping the method, pressure and conclusion scores.
    /// </summary>
    public void SendReport()
    {
        if (!_pumpsLogic.IsFullNewLiquid)
        {
            return;
        }
        IsReportSended = true;
        Finish();
    }

    /// <summary>
    /// Emergency indices 0 to 2 need valve 2 closed, both pumps off and the current throttle's
    /// value below 1. Other indices instead need the current throttle to differ from
    /// DefectiveThrottle. CurrentThrottle must be a valid index into _throttles.
    /// </summary>
    public void CheckMakeDecisionReactionThrottle()
    {
        if (_pumpsLogic.IsEmergencyStart && !_isReactionChecked)
        {
            if (_pumpsLogic.EmergencyIndex == 0 || _pumpsLogic.EmergencyIndex == 1 ||
                _pumpsLogic.EmergencyIndex == 2)
            {
                if (!_valve2.IsOpen && !_pumps[0].IsOnForCheckList && !_pumps[1].IsOnForCheckList &&
                    _throttles[_pumpsLogic.CurrentThrottle].currentValue < 1)
                {
                    _isThrottleReactionGood = true;
                }
            }
            else
            {
                if (!_valve2.IsOpen && !_pumps[0].IsOnForCheckList && !_pumps[1].IsOnForCheckList && _pumpsLogic.CurrentThrottle != _pumpsLogic.DefectiveThrottle)
                {
                    _isThrottleReactionGood = true;
                }
            }
        }
    }
    
    /// <summary>
    /// The valve reaction counts only when valve 2 is open again and the throttle reaction has
    /// already been judged good.
    /// </summary>
    public void CheckMakeDecisionReactionValve()
    {
        if (_pumpsLogic.IsEmergencyStart && !_isReactionChecked)
        {   
            if (_valve2.IsOpen && _isThrottleReactionGood)
            {
                _isValveReactionGood = true;
            }
        }
    }

    /// <summary>
    /// Returns without latching until CheckDisablePumpReaction has awarded points. With
    /// EmergencyIndex 0, one pump must be defective while the other runs; otherwise any running
    /// pump is enough. The valve and throttle flags must both be set too.
    /// </summary>
    public void CheckMakeDecisionPumps()
    {
        if (_pumpsLogic.IsEmergencyStart && !_isReactionChecked)
        {
            if (DisablePumpReaction == 0)
            {
                return;
            }
            if (_pumpsLogic.EmergencyIndex == 0)
            {
                if ((_pumps[0].IsPumpDefective && _pumps[1].IsOn || _pumps[1].IsPumpDefective && _pumps[0].IsOn) &&
                    _isValveReactionGood && _isThrottleReactionGood)
                {
                    _isPumpReactionGood = true;
                }
            }
            else
            {
                if ((_pumps[0].IsOn || _pumps[1].IsOn) && _isValveReactionGood && _isThrottleReactionGood)
                {
                    _isPumpReactionGood = true;
                }
            }

            // Latches whatever the outcome, so MakeDecisionReaction either gets four points now or
            // keeps its value for good.
            _isReactionChecked = true;

            if (_isThrottleReactionGood && _isPumpReactionGood && _isValveReactionGood)
            {
                MakeDecisionReaction = 4;
            }
        }
    }
    
    /// <summary>
    /// The lists are public serialized fields, so Start appends to whatever the inspector put
    /// there; the code below indexes slots 0 to 19.
    /// </summary>
    private void Start()
    {
        for (int i = 0; i < 20; i++)
        {
            _plastPressureControl.Add(1);
        }
        for (int i = 0; i < 20; i++)
        {
            _weakPlastPressureControl.Add(1);
        }
    }

    /// <summary>
    /// Kill-sheet failure: zeroes all forty formation control points and the manifold score, marks
    /// the scenario finished if one was set, and reports failure with a fixed message.
    /// </summary>
    public void ProvalDumpingList()
    {
        if (!_isReportGenerated)
        {
            for (int i = 0; i < 20; i++)
            {
                _plastPressureControl[i] = 0;
            }
            for (int i = 0; i < 20; i++)
            {
                _weakPlastPressureControl[i] = 0;
            }

            ManifoldLineValves = 0;

            if (_scenario != null)
            {
                _scenario.isFinished = true;
            }
            _report.GenerateReportSupervisor(TotalPoints(), true, "Неверный расчет параметров листа глушения.");
            _isReportGenerated = true;
        }
    }

    /// <summary>
    /// General failure with a message from the caller. Control points are zeroed only while
    /// IsFullNewLiquid is false, so a failure after the fluid change keeps them.
    /// </summary>
    public void Proval(String message)
    {
        if (!_isReportGenerated)
        {
            if (!IsManifoldLineChecked)
            {
                ManifoldLineValves = 0;
            }
            if (!_pumpsLogic.IsFullNewLiquid)
            {
                for (int i = 0; i < 20; i++)
                {
                    _weakPlastPressureControl[i] = 0;
                    _plastPressureControl[i] = 0;
                }
            }
            if (_scenario != null)
            {
                _scenario.isFinished = true;
            }
            _report.GenerateReportSupervisor(TotalPoints(), true, message);
            _isReportGenerated = true;
        }
    }

    /// <summary>
    /// Normal end of the drill. If no report was sent, the three report-step scores are wiped
    /// before the points are totalled.
    /// </summary>
    public void Finish()
    {
        if (!_isReportGenerated)
        {
            if (!IsReportSended)
            {
                ChooseMethod = 0;
                InputPressures = 0;
                Conclusion = 0;
            }
            CalculateControlPoints();
            _report.GenerateReportSupervisor(TotalPoints(), false, "");
            _isReportGenerated = true;
        }
    }

    /// <summary>
    /// Resets the twenty weak-formation points to one each, then calls
    /// _pumpsLogic.CalculatePlastControlPoints, before TotalPoints reads the lists.
    /// </summary>
    private void CalculateControlPoints()
    {
        for (int i = 0; i < 20; i++)
        {
            _weakPlastPressureControl[i] = 1;
        }
        _pumpsLogic.CalculatePlastControlPoints();
    }

    /// <summary>
    /// Parses with the invariant culture, so '.' is the decimal mark. One point when the value is
    /// within 0.01 of _63Value times 1000; for example, _63Value 1.25 expects 1250. Text that does
    /// not parse scores zero.
    /// </summary>
    public void CheckLiquidDensity(InputField inputField)
    {
        float value = 0;
        if (float.TryParse(inputField.text, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
        {
            if (Mathf.Abs(value - (_dampingListChecker._63Value * 1000)) < 0.01)
            {
                SetLiquidDensity = 1;
            }
            else
            {
                SetLiquidDensity = 0;
            }
        }
        else
        {
            SetLiquidDensity = 0;
        }
    }

    /// <summary>
    /// With nothing else scored, the 40 list entries plus ManifoldLineValves' starting 1 give a
    /// total of 41.
    /// </summary>
    public float TotalPoints()
    {
        float points = DumpingList +
                       DischargeLineValves +
                       ManifoldLineValves +
                       BrigadeInstructionPump1 +
                       BrigadeInstructionPump2 +
                       BrigadeInstructionControl +
                       BrigadeInstructionDensity +
                       BrigadeInstructionMAASP +
                       SetLiquidDensity +
                       DisablePumpReaction +
                       CloseValveReaction +
                       MakeDecisionReaction +
                       ChooseMethod +
                       InputPressures +
                       Conclusion;
        for (int i = 0; i < _plastPressureControl.Count; i++)
        {
            points += _plastPressureControl[i];
            points += _weakPlastPressureControl[i];
        }
        return points;
    }
}
