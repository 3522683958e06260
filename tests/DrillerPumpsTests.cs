/*
 * Builds the driller's full pump panel and tests pump control and the valve line-up checks made
 * before pump start. DrillerRig creates every component with Make, fills private fields by name
 * with Set, and links toggles, sensors and the density menu through their events. One BuildRig
 * call therefore leaves pumps, pump logic, preventers, start conditions, checklist and report all
 * referring to each other. A test adds what it needs, calls Play, and may call
 * Start.SetConditions. DrillerPumpsTests checks toggles, speeds, stroke counting and liner choice,
 * while DrillerValveLineUpTests reads the scores PumpStartChecker writes into DrillingCheckList or
 * SupervisorCheckList.
 */
using System.Collections.Generic;
using Scenarios;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The driller's panel wired as the scene wires it: two pumps with two toggles each and a liner
/// choice, the pump logic with its gauges, preventers, start conditions, checklist and report.
/// </summary>
public abstract class DrillerRig : SceneTest
{
    /// <summary>
    /// Root object that BuildRig creates and deactivates; Idle parents components under it.
    /// </summary>
    protected GameObject Dormant;
    protected PumpMM Pump1, Pump2;
    protected ToggleState[] Toggles1, Toggles2;
    protected List<Text> Labels1;
    protected GameObject[] Liners;
    protected PumpBushing Liner1;
    protected PumpsLogic Logic;
    protected MenuValue FluidIn, FluidOut, PTrub, Annular, Level, MechSpeed, Gas, Rotation, Axial, Depth, Hook;
    protected PressureSensorAnalog PipeSensor, RingSensor;
    protected PreventerState Pug, Trub, Gluh, Valve2;
    protected RadialController Throttle;
    protected StabilizationPressure Stabilization;
    protected ConditionsDrillingCheckList Start;
    protected Conditions Conditions;
    protected DrillingCheckList CheckList;
    protected RotorMM Rotor;
    protected ChiselLoadMM Chisel;
    protected Text Header;

    /// <summary>
    /// Parents the new component under Dormant, for references the wiring needs but the tests do
    /// not drive.
    /// </summary>
    protected T Idle<T>() where T : Component => Make<T>(null, Dormant);

    /// <summary>
    /// Builds a MenuValue that shows its value in a Text on the same object, starting at value (0
    /// unless given).
    /// </summary>
    protected MenuValue Value(string name, float value = 0)
    {
        var v = Make<MenuValue>(name);
        Set(v, "_text", v.gameObject.AddComponent<Text>());
        Set(v, "_value", value);
        return v;
    }

    protected ToggleState Toggle(string name)
    {
        // Both state buttons, the lamp and the two triggers are created as children of the
        // toggle's own object.
        var t = Make<ToggleState>(name);
        Set(t, "_stateOn", Make<Button>("on", t.gameObject).gameObject);
        Set(t, "_stateOff", Make<Button>("off", t.gameObject).gameObject);
        t._lamp = Obj("lamp", t.gameObject);
        Set(t, "_triggerOn", Make<Scenario_Trigger>("tOn", t.gameObject));
        Set(t, "_triggerOff", Make<Scenario_Trigger>("tOff", t.gameObject));
        return t;
    }

    protected PreventerState Preventer(string name, bool open = true)
    {
        // Open by default. The tests read IsOpen and the interactable flag of the two buttons
        // created here.
        var p = Make<PreventerState>(name);
        Set(p, "_isOpen", open);
        Set(p, "_lampOpen", Obj("open", p.gameObject));
        Set(p, "_lampClose", Obj("close", p.gameObject));
        Set(p, "_buttonOn", Make<Button>("bOn", p.gameObject));
        Set(p, "_buttonOff", Make<Button>("bOff", p.gameObject));
        Set(p, "_triggerOn", Make<Scenario_Trigger>("tOn", p.gameObject));
        Set(p, "_triggerOff", Make<Scenario_Trigger>("tOff", p.gameObject));
        return p;
    }

    protected ValveState Valve(bool open)
    {
        // The open-state button is created first, so tests reach it as transform.GetChild(0).
        var v = Make<ValveState>();
        Set(v, "_isOpen", open);
        Set(v, "_openState", Make<Button>("open", v.gameObject).gameObject);
        Set(v, "_closedState", Make<Button>("closed", v.gameObject).gameObject);
        return v;
    }

    protected RadialController Dial(string name, float max)
    {
        // The dial turns its own transform between -135° and 135° as its value moves up to max.
        var d = Make<RadialController>(name);
        Set(d, "_controllerTransform", d.transform);
        Set(d, "_minAngle", -135f);
        Set(d, "_maxAngle", 135f);
        Set(d, "maxValue", max);
        return d;
    }

    private PumpMM Pump(int index, out ToggleState[] toggles, out List<Text> labels)
    {
        // Each pump gets two toggles and two speed labels. Toggle A calls ChangePumpState(1) and
        // toggle B ChangePumpState(2), and the pump tests expect either toggle to switch both.
        var pump = Make<PumpMM>("Pump" + index);
        toggles = new[] { Toggle("toggleA" + index), Toggle("toggleB" + index) };
        labels = new List<Text> { Make<Text>("speedA", pump.gameObject), Make<Text>("speedB", pump.gameObject) };
        Set(pump, "_pumpIndex", index);
        Set(pump, "_pumpSpeedTexts", labels);
        Set(pump, "_toggle1", toggles[0]);
        Set(pump, "_toggle2", toggles[1]);
        Set(pump, "_pumpsLogic", Logic);
        toggles[0].Event.AddListener(() => pump.ChangePumpState(1));
        toggles[1].Event.AddListener(() => pump.ChangePumpState(2));
        return pump;
    }

    /// <summary>Builds the panel under the inactive root; the test activates it with Play.</summary>
    protected void BuildRig(bool trubOpen = true)
    {
        // Dormant is deactivated before anything is parented under it.
        Dormant = Obj("Dormant");
        Dormant.SetActive(false);
        Logic = Make<PumpsLogic>();
        Pump1 = Pump(1, out Toggles1, out Labels1);
        Pump2 = Pump(2, out Toggles2, out _);
        // The five liner objects run in order from 140 to 180. The liner tests match the shown
        // object to the chosen diameter by index, for example 170 at index 3.
        Liner1 = Make<PumpBushing>(null, "_pump", Pump1, "_enabledObjects", Liners = new[] { Obj("l140"), Obj("l150"), Obj("l160"), Obj("l170"), Obj("l180") });
        FluidIn = Value("in"); FluidOut = Value("out"); PTrub = Value("pTrub"); Annular = Value("annular");
        Level = Value("level"); MechSpeed = Value("mech"); Gas = Value("gas"); Rotation = Value("rotation");
        Axial = Value("axial"); Depth = Value("depth", 3000); Hook = Value("hook", 100);
        PipeSensor = Make<PressureSensorAnalog>("pipe");
        RingSensor = Make<PressureSensorAnalog>("ring");
        // Pipe and annulus sensor readings reach the PTrub and Annular menu values through these
        // two events.
        var pipeEvent = new FloatEvent(); pipeEvent.AddListener(PTrub.OnValueChanged);
        var ringEvent = new FloatEvent(); ringEvent.AddListener(Annular.OnValueChanged);
        Set(PipeSensor, "_event", pipeEvent);
        Set(RingSensor, "_event", ringEvent);
        Pug = Preventer("pug"); Trub = Preventer("trub", trubOpen); Gluh = Preventer("gluh"); Valve2 = Preventer("valve2");
        Throttle = Dial("throttle", 100);
        Rotor = Make<RotorMM>(null, "_rotationSpeed", Rotation);
        Chisel = Make<ChiselLoadMM>();

        // Conditions stays inactive. Each of its ten condition elements gets its own Text child,
        // named after the field.
        Conditions = Make<Conditions>("Conditions");
        Conditions.gameObject.SetActive(false);
        foreach (string field in new[] { "_axialLoad", "_rotationSpeed", "_fluidDensity", "_throttle", "_pump1Bushing", "_pump2Bushing", "_pump1Speed", "_pump2Speed", "_closeParameter", "_throttleDegree" })
            Set(Conditions, field, Make<ConditionElement>(Conditions.gameObject, "_valueText", Make<Text>(field, Conditions.gameObject)));
        var density = Value("density");
        // The density menu passes its value to the pump logic's ChangeFluidDensity.
        var densityEvent = new FloatEvent(); densityEvent.AddListener(Logic.ChangeFluidDensity);
        Set(density, "_event", densityEvent);
        Set(Conditions, "_fluidDensityMenu", density);
        var gnvp = Make<ConditionsGNVP>(null, "_mm", Logic);
        Stabilization = Make<StabilizationPressure>(null, "_trub", PipeSensor, "_zatrub", RingSensor, "_valve2", Valve2, "_pumpsLogic", Logic);
        // Start holds the targets the line-up tests rely on, and the tests call
        // Start.SetConditions after Play. Its Throttle._1 is why closing throttle 1's valve fails
        // the trainee line-up while closing throttle 2's passes.
        Start = Idle<ConditionsDrillingCheckList>();
        Start._conditionsSetter = Conditions;
        Start._conditionsGnvpSetter = gnvp;
        Start._stabilization = Stabilization;
        Start._throttle = global::Throttle._1;
        Start._fluidDensity = 1200;
        Start._pump1Speed = Start._pump2Speed = 60;
        Start._wellDepthIndirect = 3000.01f;
        Start._wellDepthDirect = 3000.05f;
        Start._deltaMechSpeedIndirect = 5;
        Start._deltaFluidSpeedDirect = 0.5f;
        Start._deltaPressureDirect = 3;
        Start._conductorDepth = 500;
        Start._maxDensity = 1500;
        Start._plastPressure = 380;
        Start._pressureStabilization = 40;

        // The checklist's PVO list holds the three rig preventers, a closed valve1 made here, and
        // Valve2.
        CheckList = Make<DrillingCheckList>(null, "_conditions", Conditions, "_pumpLogic", Logic, "_pump1", Pump1, "_pump2", Pump2,
            "_endButton", Make<Button>("end"), "_drillingReport", Idle<DrillingReport>(), "_sealingReport", Idle<SealingReport>(),
            "_throttles", new[] { Throttle }, "_batteryPressure", Idle<PressureBattery>(), "_manifoldPressure", Idle<PressureManifold>(),
            "_pugPressure", Idle<PressurePVO>(), "_airPressure", Dial("air", 20), "_pvo", new[] { Pug, Trub, Gluh, Preventer("valve1", false), Valve2 });

        // The report step is an inactive template passed as _elementPrefab. Header becomes the
        // totalPoints text, and the report itself starts hidden.
        var report = Make<Report>("Report");
        var step = Make<ReportStep>("Step", report.gameObject);
        Set(step, "_titleText", Make<Text>("title", step.gameObject));
        Set(step, "_resultText", Make<Text>("result", step.gameObject));
        step.gameObject.SetActive(false);
        Header = Make<Text>("header", report.gameObject);
        Set(report, "totalPoints", Header);
        Set(report, "_checkList", CheckList);
        Set(report, "_conditions", Conditions);
        Set(report, "_elementPrefab", step.gameObject);
        Set(report, "_parentForElements", report.transform);
        Set(report, "_backGround", Obj("background"));
        Set(report, "_inputFIO", Obj("fio"));
        Set(report, "_reporterToLms", Idle<ReporterToLMS>());
        report.gameObject.SetActive(false);
        Set(CheckList, "_report", report);

        var time = Make<TimeScript>(null, "_text", Make<Text>("clock"), "_input", Idle<TimeInput>());
        // Logic gets references to nearly every part built above. Its input checks point at idle
        // InputCheckClass components.
        Set(Logic, "_pump1", Pump1); Set(Logic, "_pump2", Pump2);
        Set(Logic, "_fluidIn", FluidIn); Set(Logic, "_fluidOut", FluidOut); Set(Logic, "_pTrub", PTrub);
        Set(Logic, "_annularPressure", Annular); Set(Logic, "_fluidLevel", Level); Set(Logic, "_mechanicalSpeed", MechSpeed);
        Set(Logic, "_gasContent", Gas); Set(Logic, "_torqueMoment", Value("torque")); Set(Logic, "_rotationSpeed", Rotation);
        Set(Logic, "_axialLoad", Axial); Set(Logic, "_wellDepth", Depth); Set(Logic, "_weightOnHook", Hook);
        Set(Logic, "_chiselLoad", Chisel); Set(Logic, "_conditionsGNVP", gnvp);
        Set(Logic, "_pug", Pug); Set(Logic, "_preventerTrub", Trub); Set(Logic, "_preventerGluh", Gluh);
        Set(Logic, "_report", report); Set(Logic, "_pipePressure", PipeSensor); Set(Logic, "_ringSpacePressure", RingSensor);
        Set(Logic, "_throttle", Throttle); Set(Logic, "_stabilization", Stabilization);
        Set(Logic, "_checkList", CheckList); Set(Logic, "_conditions", Conditions); Set(Logic, "_time", time);
        foreach (string input in new[] { "_pritokInput", "_rashodInput", "_solutionDensityInput", "_trubPressureInput", "_zatrubPressureInput", "_wellDepthInput", "_gasContentInput", "_mechanicalSpeedInput" })
            Set(Logic, input, Idle<InputCheckClass>());
    }
}

public class DrillerPumpsTests : DrillerRig
{
    [Fact]
    public void D2_PumpToggleAtSpeed_RunsCountsStrokesAndLocksLiner()
    {
        BuildRig();
        // The dial runs from 0 to 120 and drives pump 1's speed. At 60 strokes a minute, one per
        // second, 10.1 s gives 10 on both stroke labels.
        var dial = Dial("speed1", 120);
        dial._event.AddListener(Pump1.ChangePumpSpeed);
        var strokes = new List<Text> { Make<Text>("strokesA"), Make<Text>("strokesB") };
        Make<PumpStepCounter>(null, "_stepsTexts", strokes, "_pump1", Pump1, "_pump2", Pump2);
        Play();

        dial.SetValue(60);
        // Switching toggle A also turns toggle B and its lamp on, and both speed labels show 60.
        Toggles1[0].ChangeState();
        Assert.True(Pump1.IsOn);
        Assert.True(Toggles1[1].IsOn);
        Assert.True(Toggles1[1]._lamp.activeSelf);
        Assert.All(Labels1, label => Assert.Equal("60", label.text));
        Player.Run(10.1f);
        Assert.All(strokes, label => Assert.Equal("10", label.text));

        // While the pump runs, the liner stays at 160 whatever index is asked. Toggle B then stops
        // the pump and turns A off too, after which index 4 selects the fifth liner, 180.
        Liner1.SetPumpBushing(4);
        Assert.Equal(160, Pump1.CurrentBushing.Diameter);
        Toggles1[1].ChangeState();
        Assert.False(Pump1.IsOn);
        Assert.False(Toggles1[0].IsOn);
        Liner1.SetPumpBushing(4);
        Assert.Equal(180, Pump1.CurrentBushing.Diameter);

        // A defective pump refuses to start and reports speed 0, even though the last speed set
        // was 60.
        Pump1.IsPumpDefective = true;
        Toggles1[0].ChangeState();
        Assert.False(Pump1.IsOn);
        Assert.Equal(0, Pump1.Speed);
    }

    [Theory]
    [InlineData(170, 3, 170)]
    [InlineData(175, 0, 140)]
    public void D2_SupervisorLiner_SetsChoiceAndLocksIt(int diameter, int shown, int expected)
    {
        BuildRig();
        Play();
        // A supervisor diameter that matches a liner selects and shows it, for example 170 at
        // index 3. 175 matches none and falls back to 140 at index 0. The trainee choices that
        // follow leave it unchanged.
        Liner1.SetBushingSupervisor(diameter);
        Liner1.SetPumpBushing(4);
        Liner1.SetPumpBushing(7);
        Assert.Equal(expected, Pump1.CurrentBushing.Diameter);
        Assert.All(Liners, liner => Assert.Equal(liner == Liners[shown], liner.activeSelf));
    }

    [Theory]
    [InlineData(false, false, true)]
    [InlineData(true, false, false)]
    [InlineData(false, true, false)]
    public void D2_ChoosePump_ButtonsFollowEditableInputs(bool readOnly1, bool readOnly2, bool interactable)
    {
        var input1 = Make<InputField>(); input1.readOnly = readOnly1;
        var input2 = Make<InputField>(); input2.readOnly = readOnly2;
        var buttons = new[] { Make<Button>(), Make<Button>() };
        // The first button starts opposite to the expected state, so the assertion shows
        // ActivateChoosing set it. Buttons are usable only when both inputs are editable.
        buttons[0].interactable = !interactable;
        var choose = Make<ChoosePump>(null, "_pumpButtons", buttons, "_input1", input1, "_input2", input2);
        Play();
        choose.ActivateChoosing();
        Assert.All(buttons, b => Assert.Equal(interactable, b.interactable));
    }

    [Fact]
    public void D2_TwoPumpsAndReset_StrokesAddUpThenRestart()
    {
        BuildRig();
        var strokes = Make<Text>("strokes");
        var counter = Make<PumpStepCounter>(null, "_stepsTexts", new[] { strokes }, "_pump1", Pump1, "_pump2", Pump2);
        Play();
        // 60 plus 30 strokes a minute is 1.5 per second, so 4.1 s gives 6.15, shown as 6.
        Pump1.ChangePumpSpeed(60);
        Pump2.ChangePumpSpeed(30);
        Toggles1[0].ChangeState();
        Toggles2[1].ChangeState();
        Player.Run(4.1f);
        Assert.Equal("6", strokes.text);
        counter.ResetStepsCount();
        Assert.Equal("0", strokes.text);
        // Toggle A of each pump stops it, and switching pump 1 back on restores its speed of 60.
        // So 2.1 s counts 2 strokes from the reset.
        Toggles1[0].ChangeState();
        Toggles2[0].ChangeState();
        Toggles1[0].ChangeState();
        Assert.Equal(60, Pump1.Speed);
        Player.Run(2.1f);
        Assert.Equal("2", strokes.text);
    }
}

public class DrillerValveLineUpTests : DrillerRig
{
    /// <summary>
    /// Error objects the checker shows; every Checker call creates them anew and inactive.
    /// </summary>
    private GameObject _errorRotor, _errorValve;
    /// <summary>
    /// Counts of the checker's successful and unsuccessful events.
    /// </summary>
    private int _successes, _failures;

    /// <summary>Valves 0-1 discharge, 2 manifold, 3 throttle 1, 4 throttle 2 (5-6 more discharge for the supervisor).</summary>
    private PumpStartChecker Checker(int pumpIndex, ValveState[] v, int discharge = 2)
    {
        _errorRotor = Obj("errorRotor"); _errorRotor.SetActive(false);
        _errorValve = Obj("errorValve"); _errorValve.SetActive(false);
        var checker = Make<PumpStartChecker>(null, "_valves", v[..discharge], "_valvesManifold", v[2..3], "_throttle1Valves", v[3..4],
            "_throttle2Valves", v[4..5], "_rotor", Rotor, "_errorRotor", _errorRotor, "_checkList", CheckList, "_pumpIndex", pumpIndex,
            "_conditions", Conditions, "_valve2", Valve2, "_errorValve", _errorValve);
        // The counters add up across checks, which lets the retry test expect (1, 1) after a
        // failure followed by a success.
        checker._successfulEvent.AddListener(() => _successes++);
        checker._unsuccessfulEvent.AddListener(() => _failures++);
        return checker;
    }

    private ValveState[] Valves(int count, params int[] closed)
    {
        var valves = new ValveState[count];
        // Every valve is open except the indexes listed in closed; an index at or beyond count has
        // no effect.
        for (int i = 0; i < count; i++) valves[i] = Valve(System.Array.IndexOf(closed, i) < 0);
        return valves;
    }

    [Fact]
    public void D3_OpenLineUp_ScoresDischargeStartsPumpAndRefusesStopWhileRotorOn()
    {
        BuildRig();
        // Only valve 4, throttle 2, is closed, matching the throttle 1 target. The success
        // listener switches pump 1 on.
        var valves = Valves(5, 4);
        var checker = Checker(1, valves);
        checker._successfulEvent.AddListener(Toggles1[0].ChangeState);
        Play();
        Start.SetConditions();

        checker.CheckPumpBeforeStart();
        Assert.Equal((1, 0), (_successes, _failures));
        Assert.True(Pump1.IsOn);
        Assert.Equal(1, CheckList.DischargeLine1);
        Assert.Equal(1, CheckList.ManifoldLine);
        Assert.True(CheckList.IsManifoldLineChecked);
        Assert.Equal(0.5f, CheckList.PVOPug);
        Assert.All(valves, v => Assert.False(v.transform.GetChild(0).GetComponent<Button>().interactable));

        // With the rotor on, the stop is refused, the rotor error is shown and the pump keeps
        // running. With the rotor off, the same call stops the pump.
        Rotor.ToggleStateChanged(true);
        checker.CheckPumpBeforeStop();
        Assert.True(_errorRotor.activeSelf);
        Assert.True(Pump1.IsOn);
        Rotor.ToggleStateChanged(false);
        checker.CheckPumpBeforeStop();
        Assert.False(Pump1.IsOn);
    }

    [Theory]
    [InlineData(new[] { 0 }, -1, 1)]
    [InlineData(new[] { 2 }, 1, 0)]
    [InlineData(new[] { 3 }, 1, 0)]
    [InlineData(new[] { 1, 2 }, -1, 0)]
    public void D3_TraineeClosedValve_ScoresAndFailsThenRetryKeepsScore(int[] closed, int discharge, int manifold)
    {
        BuildRig();
        // Valve 4 stays open in every case. Closing discharge valve 0 scores discharge -1 and
        // manifold 1, while closing manifold valve 2 or throttle 1 valve 3 scores discharge 1 and
        // manifold 0.
        var valves = Valves(5, closed);
        var checker = Checker(2, valves);
        Play();
        Start.SetConditions();

        checker.CheckPumpBeforeStart();
        Assert.Equal((0, 1), (_successes, _failures));
        Assert.Equal(discharge, CheckList.DischargeLine2);
        Assert.Equal(manifold, CheckList.ManifoldLine);
        // A failed check leaves the valve buttons usable.
        Assert.True(valves[0].transform.GetChild(0).GetComponent<Button>().interactable);

        // Reopening the closed valves makes the retry succeed, and the discharge score from the
        // first attempt is kept, not rewritten.
        foreach (int i in closed) valves[i].ChangeState();
        checker.CheckPumpBeforeStart();
        Assert.Equal((1, 1), (_successes, _failures));
        Assert.Equal(discharge, CheckList.DischargeLine2);
    }

    [Theory]
    [InlineData(new[] { 4, 6 }, 0, true, 1, 1, 1)]
    [InlineData(new[] { 3, 4 }, 1, true, 1, 1, 1)]
    [InlineData(new[] { 6 }, 0, true, -1, 1, -1)]
    [InlineData(new[] { 4, 6 }, 1, true, 1, 0, -1)]
    [InlineData(new[] { 4, 6 }, 0, false, 1, 1, 0)]
    public void D3_SupervisorLineUp_ScoresItsChecklist(int[] closed, int throttle, bool valve2Open, int discharge, int manifold, int outcome)
    {
        BuildRig();
        var supervisorList = Idle<SupervisorCheckList>();
        var valves = Valves(7, closed);
        // Discharge 0, 1, 5 and 4 (the one that must be closed); throttle 1 is valve 3, throttle 2 valve 6.
        var checker = Checker(1, new[] { valves[0], valves[1], valves[2], valves[3], valves[6] }, 2);
        // valves[5] appears twice in the replacement list, so it is checked as two discharge
        // entries.
        Set(checker, "_valves", new[] { valves[0], valves[1], valves[5], valves[5], valves[4] });
        Set(checker, "_checkListSupervisor", supervisorList);
        var conditions = Idle<ConditionsSupervisor>();
        // Throttle 0 expects throttle 2 (valve 6) closed, and 1 expects throttle 1 (valve 3)
        // closed. Closing 4 and 6 passes with 0 but scores manifold 0 and fails with 1, and
        // leaving 4 open scores discharge -1.
        conditions.Throttle = throttle;
        Set(checker, "_conditionsSupervisor", conditions);
        // With Valve2 closed, neither event fires and the valve error is shown instead.
        Set(Valve2, "_isOpen", valve2Open);
        checker.IsSupervisor = true;
        Play();

        // The rotor is on throughout, yet the supervisor's stop check does not show the rotor
        // error.
        Rotor.ToggleStateChanged(true);
        checker.CheckPumpBeforeStart();
        Assert.Equal(discharge, supervisorList.DischargeLineValves);
        Assert.Equal(manifold, supervisorList.ManifoldLineValves);
        Assert.True(supervisorList.IsManifoldLineChecked);
        Assert.Equal(outcome == 1 ? (1, 0) : outcome == -1 ? (0, 1) : (0, 0), (_successes, _failures));
        Assert.Equal(outcome == 0, _errorValve.activeSelf);
        checker.CheckPumpBeforeStop();
        Assert.False(_errorRotor.activeSelf);
    }
}
