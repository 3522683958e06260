/*
 * Builds the driller's check-list scene out of components and drives it through a whole
 * well-control exam, then checks the points on the final report. DrillerScene's builders each
 * create one part and fill its named fields with other built parts. A test composes them in a
 * fixed order: panel, pump logic, check list, then report. The report takes the list and panel,
 * and the list is handed the report afterwards. The long test works pumps, sensors, preventers and
 * entries step by step, advancing play time with RunUntil and Player.Run before each check-list
 * step reads the state. The theory checks a soft close with the throttle shut before or after the
 * pipe preventer.
 */
using System;
using System.Collections.Generic;
using Scenarios;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

/// <summary>Builders for the driller's panel parts, wired as the scene wires them.</summary>
public abstract class DrillerScene : SceneTest
{
    /// <summary>
    /// A MenuValue with its own Text. Only when a listener is given does "_event" get a fresh
    /// FloatEvent holding it; otherwise the field is left as built.
    /// </summary>
    protected MenuValue Menu(float value = 0, UnityAction<float> listener = null)
    {
        var menu = Make<MenuValue>(null, "_value", value, "_text", Make<Text>());
        if (listener != null) Set(menu, "_event", Event(listener));
        return menu;
    }

    /// <summary>
    /// A null listener is replaced by a do-nothing lambda, so the sensor's event always holds
    /// exactly one listener.
    /// </summary>
    protected PressureSensorAnalog Sensor(UnityAction<float> listener = null) =>
        Make<PressureSensorAnalog>(null, "_event", Event(listener ?? (v => { })));

    /// <summary>
    /// Each call makes a new FloatEvent with only the given listener, so no two built parts share
    /// an event.
    /// </summary>
    private static FloatEvent Event(UnityAction<float> listener)
    {
        var floatEvent = new FloatEvent();
        floatEvent.AddListener(listener);
        return floatEvent;
    }

    /// <summary>A dial whose angle equals minus its value (0 to max).</summary>
    protected RadialController Gauge(float value, float max = 300)
    {
        // The dial spans -max to 0 and starts at -value; for example, Gauge(50, 100) spans -100 to
        // 0 and starts at -50.
        var gauge = Make<RadialController>(null, "_minAngle", -max, "_maxAngle", 0f, "maxValue", max, "_currentAngle", -value);
        // The controller transform is the gauge's own, so turning it turns the object that carries
        // the component.
        Set(gauge, "_controllerTransform", gauge.transform);
        return gauge;
    }

    protected Scenario_Trigger Trigger() => Make<Scenario_Trigger>();

    protected InputField Field(string text = "") => Make<InputField>(null, "m_Text", text);

    protected ValveState Valve(bool open) => Make<ValveState>(null, "_openState", Make<Button>().gameObject,
        "_closedState", Make<Button>().gameObject, "_isOpen", open, "_isRoot", true);

    /// <summary>A preventer, or with a mnemo valve a valve, with its lamps, buttons and triggers.</summary>
    protected PreventerState Preventer(bool open, ValveState mnemo = null, RadialController manifold = null) =>
        Make<PreventerState>(null, "_lampOpen", Obj(), "_lampClose", Obj(), "_buttonOn", Make<Button>(), "_buttonOff", Make<Button>(),
            "_isOpen", open, "_mnemoValve", mnemo, "_isPreventer", mnemo == null, "_triggerOn", Trigger(), "_triggerOff", Trigger(),
            "_pressureManifold", manifold);

    /// <summary>
    /// With lamp presence off, no lamp objects are supplied; only the on and off state objects and
    /// two triggers are.
    /// </summary>
    protected ToggleState Toggle() => Make<ToggleState>(null, "_stateOn", Make<Button>().gameObject, "_stateOff",
        Make<Button>().gameObject, "_isLampPresence", false, "_triggerOn", Trigger(), "_triggerOff", Trigger());

    /// <summary>
    /// A small pump logic with its own menus and two sensors that have no-op listeners, for tests
    /// that need no full rig.
    /// </summary>
    protected PumpsLogic Logic() => Make<PumpsLogic>(null, "_fluidIn", Menu(), "_fluidOut", Menu(), "_fluidLevel", Menu(),
        "_pipePressure", Sensor(), "_ringSpacePressure", Sensor());

    /// <summary>Two pumps on the logic, each switched on and off by the Event of its first toggle.</summary>
    protected (PumpMM[] pumps, ToggleState[] switches) Pumps(PumpsLogic logic)
    {
        var pumps = new PumpMM[2];
        var switches = new ToggleState[2];
        for (int i = 0; i < 2; i++)
        {
            switches[i] = Toggle();
            // Pumps are numbered 1 and 2. The returned switch is the pump's first toggle; its
            // second toggle is a fresh one the caller never sees.
            PumpMM pump = pumps[i] = Make<PumpMM>(null, "_pumpIndex", i + 1, "_toggle1", switches[i], "_toggle2", Toggle(), "_pumpsLogic", logic);
            // The lambda captures the local pump made in this iteration. Capturing i instead would
            // read its final value 2 when the toggle fires, which is past the end of the array.
            switches[i].Event.AddListener(() => pump.ChangePumpState(1));
        }
        // The logic is given the pumps back, so pumps and logic refer to each other.
        SetAll(logic, "_pump1", pumps[0], "_pump2", pumps[1]);
        return (pumps, switches);
    }

    /// <summary>An inactive prefab holding T, with a child Text for each named field.</summary>
    protected GameObject Prefab<T>(params string[] texts) where T : Component
    {
        var row = Make<T>();
        row.gameObject.SetActive(false);
        // Each named field gets its own Text under the row, in the order given; DrillerLogTests
        // reads cells by this child order.
        foreach (string text in texts) Set(row, text, Make<Text>(text, row.gameObject));
        return row.gameObject;
    }

    protected Conditions Panel()
    {
        var panel = Make<Conditions>();
        // Each of the ten condition fields gets a ConditionElement with its own value text.
        foreach (string field in new[] { "_axialLoad", "_rotationSpeed", "_fluidDensity", "_throttle", "_pump1Bushing", "_pump2Bushing", "_pump1Speed", "_pump2Speed", "_closeParameter", "_throttleDegree" })
            Set(panel, field, Make<ConditionElement>(panel.gameObject, "_valueText", Make<Text>()));
        // A default density menu with no listener; the long test replaces it with one that feeds
        // logic.ChangeFluidDensity.
        Set(panel, "_fluidDensityMenu", Menu());
        return panel;
    }

    protected DrillingCheckList CheckList(Conditions panel, PumpsLogic logic, params object[] fields)
    {
        // Default empty drilling and sealing reports go in first. The extra name-value pairs are
        // applied after them, so a caller's "_drillingReport" or "_sealingReport" takes their
        // place.
        var list = Make<DrillingCheckList>(null, "_conditions", panel, "_endButton", Make<Button>(), "_pumpLogic", logic,
            "_drillingReport", Make<DrillingReport>(), "_sealingReport", Make<SealingReport>());
        SetAll(list, fields);
        return list;
    }

    /// <summary>The report screen (inactive), its header text and its name panel.</summary>
    protected Report Report(DrillingCheckList list, Conditions panel, out Text header, out GameObject namePanel)
    {
        var report = Make<Report>();
        report.gameObject.SetActive(false);
        namePanel = Obj();
        namePanel.SetActive(false);
        // The Text stored as "totalPoints" is the header that the tests read the score from. The
        // name panel starts inactive, and the long test expects it to be shown at the end.
        SetAll(report, "_reporterToLms", Make<ReporterToLMS>(), "_checkList", list, "totalPoints", header = Make<Text>(), "_elementPrefab", Prefab<ReportStep>("_titleText", "_resultText"),
            "_parentForElements", report.transform, "_conditions", panel, "_backGround", Obj(), "_inputFIO", namePanel, "_fio", Field(),
            "_finishButton", Make<Button>(), "_pauseButton", Make<Button>());
        return report;
    }
}

public class DrillerCheckListTests : DrillerScene
{
    [Fact]
    public void D10_WholeExamByTheBook_FinalReportsFullPoints()
    {
        var panel = Panel();
        // Left bare here; its fields are filled at the end, once the check list and report exist.
        var logic = Make<PumpsLogic>();
        var gnvp = Make<ConditionsGNVP>(null, "_mm", logic);
        Set(panel, "_fluidDensityMenu", Menu(0, logic.ChangeFluidDensity));
        var stabilization = Make<StabilizationPressure>(null, "_pumpsLogic", logic);
        var conditions = Make<ConditionsDrillingCheckList>(null, "_conditionsSetter", panel, "_conditionsGnvpSetter", gnvp, "_stabilization", stabilization,
            "_axialLoad", 12, "_rotationSpeed", 60, "_fluidDensity", 1200, "_pump1Speed", 60, "_pump2Speed", 60, "_wellDepthIndirect", 3000.005f,
            "_deltaMechSpeedIndirect", 2, "_wellDepthDirect", 3000.03f, "_deltaFluidSpeedDirect", 0.5f, "_conductorDepth", 500, "_maxDensity", 2000,
            "_pressureStabilization", 5, "_plastPressure", 400);

        MenuValue fluidOut = Menu(), level = Menu(), gas = Menu(), mech = Menu(), rotation = Menu(), load = Menu(),
            depth = Menu(3000), pTrub = Menu(), annular = Menu();
        // The sensors pass their readings to the pTrub and annular menus, which the sealing log
        // records.
        PressureSensorAnalog pipe = Sensor(pTrub.OnValueChanged), ring = Sensor(annular.OnValueChanged);
        // The three preventers start open. The two valve preventers, each with a mnemo valve,
        // start closed.
        PreventerState pug = Preventer(true), trub = Preventer(true), gluh = Preventer(true),
            valve1 = Preventer(false, Valve(false)), valve2 = Preventer(false, Valve(false));
        SetAll(stabilization, "_trub", pipe, "_zatrub", ring, "_valve2", valve2);
        var throttle = Gauge(0, 100);
        var fields = new Dictionary<string, InputField>();
        var lists = new List<object>();
        // Each entry check is added as a name-value pair for the check list. Its field is also
        // kept by name, so the test can type into it later.
        foreach (string name in new[] { "_gasContentInput", "_mechanicalSpeedInput", "_pritokInput", "_rashodInput", "_solutionDensityInput", "_trubPressureInput", "_zatrubPressureInput", "_wellDepthInput" })
            lists.AddRange(new object[] { name, Make<InputCheckClass>(null, "_input", fields[name] = Field(), "_trigger", Trigger()) });
        // The time entry is kept under the key "time".
        var timeInput = Make<TimeInput>(null, "Accept", Make<Button>(), "Cancel", Make<Button>(), "inputValue", fields["time"] = Field(), "_trigger", Trigger());
        var chisel = Make<ChiselLoadMM>(null, "_winchDrive", Toggle());
        var rnd = Toggle();
        rnd.ChangedEvent.AddListener(chisel.StateChanged);
        var (pumps, switches) = Pumps(logic);

        // The top signal's field is stored under "top" and the bottom one's under "bottom".
        SolutionLevelSignal LevelSignal(bool top) => Make<SolutionLevelSignal>(null, "_trigger", Trigger(), "_input", fields[top ? "top" : "bottom"] = Field(),
            "_isTopSignal", top, "_solutionLevel", level, "_topSignallingAudio", Make<AudioSource>(), "_lowSignallingAudio", Make<AudioSource>(), "_signallingLightning", Obj());
        SolutionConsumptionSignal SpeedSignal(string name) => Make<SolutionConsumptionSignal>(null, "_solutionConsumption", fluidOut, "_trigger", Trigger(),
            "_input", fields[name] = Field(), "_upSignallingAudio", Make<AudioSource>(), "_downSignallingAudio", Make<AudioSource>(), "_signallingLightning", Obj());
        SolutionLevelSignal top = LevelSignal(true), bottom = LevelSignal(false);
        SolutionConsumptionSignal up = SpeedSignal("up"), down = SpeedSignal("down");
        Scenario_Trigger reset = Trigger(), technological = Trigger(), hard = Trigger();
        var winch = Make<Winch>(null, "_winchText", Make<Text>(), "_maxHigh", 30f, "_wellDepth", depth, "_lamp", Obj(), "_bigHigh", Obj());
        var drillingLog = Make<DrillingReport>(null, "_elementPrefab", Prefab<DrillingReportElement>("_timeText", "_gasContentText", "_mechanicalSpeedText", "_fluidLevelText", "_fluidSpeedText"),
            "_parentForElements", Obj().transform, "_gasContent", gas, "_mechanicalSpeed", mech, "_fluidLevel", level, "_fluidSpeed", fluidOut);
        var sealingLog = Make<SealingReport>(null, "_elementPrefab", Prefab<SealingReportElement>("_timeText", "_dischargePressureText", "_annularPressureText"),
            "_parentForElements", Obj().transform, "_dischargePressure", pTrub, "_annularPressure", annular);

        lists.AddRange(new object[] { "_throttles", new[] { throttle },
            "_batteryPressure", Make<PressureBattery>(null, "_controller", Gauge(210), "_audioMotor", Make<AudioSource>()),
            "_manifoldPressure", Make<PressureManifold>(null, "_controller", Gauge(105)), "_pugPressure", Make<PressurePVO>(null, "_controller", Gauge(50)),
            "_airPressure", Gauge(9), "_pvo", new[] { pug, trub, gluh, valve1, valve2 }, "_topLevelSignal", top, "_bottomLevelSignal", bottom,
            "_resetLevelTrigger", reset, "_topSpeedSignal", up, "_lowSpeedSignal", down, "_axialLoad", load, "_rotationSpeed", rotation,
            "_toggleRND", rnd, "_drillingReport", drillingLog, "_sealingReport", sealingLog, "_fluidSpeedOut", fluidOut, "_winch", winch,
            "_pump1", pumps[0], "_pump2", pumps[1], "_technologicalSucksTrigger", technological, "_timeInput", timeInput,
            "_valve2", valve2, "PPGTrub", trub, "_hardSoftTrigger", new[] { hard, Trigger() } });
        var list = CheckList(panel, logic, lists.ToArray());
        var report = Report(list, panel, out Text header, out GameObject namePanel);
        // The list gets its report only now, because the report was built from the list.
        Set(list, "_report", report);
        SetAll(logic, "_fluidOut", fluidOut, "_fluidIn", Menu(), "_pTrub", pTrub, "_fluidLevel", level, "_mechanicalSpeed", mech, "_gasContent", gas,
            "_torqueMoment", Menu(), "_rotationSpeed", rotation, "_axialLoad", load, "_wellDepth", depth, "_chiselLoad", chisel, "_weightOnHook", Menu(),
            "_conditionsGNVP", gnvp, "_pug", pug, "_preventerTrub", trub, "_preventerGluh", gluh, "_report", report, "_ringSpacePressure", ring,
            "_pipePressure", pipe, "_throttle", throttle, "_stabilization", stabilization, "_checkList", list, "_conditions", panel,
            "_time", Make<TimeScript>(null, "_text", Make<Text>(), "_input", timeInput), "_annularPressure", annular);
        // Walks the name-value pairs two at a time. Only entry checks are copied to the logic
        // under the same name, for example "_gasContentInput".
        for (int i = 0; i < lists.Count; i += 2)
            if (lists[i] is string name && lists[i + 1] is InputCheckClass input) Set(logic, name, input);
        // A value sits right after its name in the pair list.
        InputCheckClass Input(string name) => (InputCheckClass)lists[lists.IndexOf(name) + 1];
        var checker = Make<PreventerChecker>(null, "_pump1", pumps[0], "_pump2", pumps[1], "_report", report, "_checkList", list);
        // A successful preventer check toggles the pipe preventer, which starts open.
        checker._successEvent.AddListener(trub.ChangeState);
        Play();
        // Runs after Play, so the conditions are applied to parts that are already live.
        conditions.SetConditions();

        // Preparing: level alarms, level reset, each pump started after its line-up check.
        fields["top"].text = fields["bottom"].text = "0.5";
        top.Check();
        bottom.Check();
        reset.On();
        for (int i = 0; i < 2; i++)
        {
            // Each pump passes its start check before its speed is set and its switch is flipped
            // on.
            Make<PumpStartChecker>(null, "_checkList", list, "_pumpIndex", i + 1, "_conditions", panel).CheckPumpBeforeStart();
            pumps[i].ChangePumpSpeed(60);
            switches[i].ChangeState();
        }
        // Outflow is read only once the manifold is full. The entries are 10% above and below it:
        // an outflow of 40.0 gives "44.0" and "36.0".
        Assert.True(RunUntil(() => logic.IsManifoldFull));
        fields["up"].text = (fluidOut.Value * 1.1f).ToString("0.0");
        up.Check(true);
        fields["down"].text = (fluidOut.Value * 0.9f).ToString("0.0");
        down.Check(false);
        list.CheckPumps();
        // Five entries for each drilling-log column.
        for (int i = 0; i < 5; i++)
        {
            drillingLog.AddGasContent();
            drillingLog.AddMechanicalSpeed();
            drillingLog.AddFluidLevel();
            drillingLog.AddFluidSpeed();
        }

        // Drilling until the indirect sign; the entries are read on the step that records them.
        rotation.OnValueChanged(60);
        load.OnValueChanged(12);
        // The logic is told of the load directly, as well as through its menu.
        logic.AxialLoadChanged(12);
        rnd.ChangeState();
        list.CheckStep3();
        Assert.True(RunUntil(() => logic.IsIndirectSignDetected));
        float depthAtSign = depth.Value;
        Assert.True(RunUntil(() => depth.Value != depthAtSign));
        fields["_gasContentInput"].text = gas.ValueText;
        fields["_mechanicalSpeedInput"].text = mech.ValueText;

        winch.SetNewHigh(3);
        list.CheckAxialLoadStep5();
        rotation.OnValueChanged(0);
        list.CheckRotorStep5();
        foreach (var pumpSwitch in switches) pumpSwitch.ChangeState();
        list.CheckPumpsStep5();
        // Eleven seconds of play time in 0.1 s frames pass before the indirect-sign step is
        // checked.
        Player.Run(11, 0.1f);
        list.CheckIndirectStep6();
        Input("_gasContentInput").Check();
        Input("_mechanicalSpeedInput").Check();
        list.CheckIndirectParametresStep6();
        technological.On();
        list.CheckNotGNVPStep6();
        list.CheckSendReportStep6();

        // Flipping the switches again turns both pumps back on after step 5 stopped them.
        foreach (var pumpSwitch in switches) pumpSwitch.ChangeState();
        list.CheckPumpsStep7();
        rotation.OnValueChanged(60);
        list.CheckRotorStep7();
        list.CheckAxialLoadStep7();
        Assert.True(RunUntil(() => logic.IsDirectSignDetected));
        depthAtSign = depth.Value;
        Assert.True(RunUntil(() => depth.Value != depthAtSign));
        fields["_rashodInput"].text = fluidOut.ValueText;
        fields["_wellDepthInput"].text = depth.ValueText;

        // Direct sign: blow-out command, lift, stop, then shut in.
        list.CheckBlowOutStep8();
        winch.SetNewHigh(3);
        list.CheckAxialLoadStep8();
        rotation.OnValueChanged(0);
        list.CheckRotorStep8();
        foreach (var pumpSwitch in switches) pumpSwitch.ChangeState();
        list.CheckPumpsStep8();
        list.CheckPUGStep10();
        // The valve is toggled open, and 3.1 s pass before the valve step is checked.
        valve2.ChangeState();
        Player.Run(3.1f, 0.1f);
        list.CheckValveStep10();
        checker.Check();
        // The checker's success toggles the pipe preventer shut; 10.1 s pass before the PPG step
        // reads it.
        Player.Run(10.1f, 0.1f);
        list.CheckPPGStep10();
        Assert.True(RunUntil(() => stabilization.IsStabilizationComplete, 500, 0.5f));

        // Seven entries for each sealing-log column.
        for (int i = 0; i < 7; i++)
        {
            sealingLog.AddDischargePressure();
            sealingLog.AddAnnularPressure();
        }
        fields["_pritokInput"].text = level.ValueText;
        fields["_trubPressureInput"].text = pTrub.ValueText;
        fields["_zatrubPressureInput"].text = annular.ValueText;
        // Matches the 1200 density in the conditions.
        fields["_solutionDensityInput"].text = "1200";
        // The current clock minute, so the time check sees no gap.
        fields["time"].text = DateTime.Now.ToString("HH:mm");
        foreach (string name in new[] { "_pritokInput", "_rashodInput", "_solutionDensityInput", "_trubPressureInput", "_zatrubPressureInput", "_wellDepthInput" })
            Input(name).Check();
        timeInput.Check();
        hard.On();
        list.CheckSendReportDirect();

        Assert.Equal("Чек-лист бурильщика." + Environment.NewLine + "Получено 67.5 баллов из 67.5", header.text);
        Assert.Equal(67.5f, list.GetSumOfPoints());
        // A full score opens the name panel.
        Assert.True(namePanel.activeSelf);
    }

    [Theory]
    [InlineData(false, 4)]
    [InlineData(true, 0)]
    public void D10_SoftClose_ThrottleBeforePreventerZeroesShutIn(bool throttleFirst, float points)
    {
        var panel = Panel();
        var logic = Logic();
        PreventerState trub = Preventer(true), valve2 = Preventer(false, Valve(false));
        // The throttle starts half open: 50 of a range of 100.
        var throttle = Gauge(50, 100);
        var list = CheckList(panel, logic, "_throttles", new[] { throttle }, "_valve2", valve2, "PPGTrub", trub);
        Set(list, "_report", Report(list, panel, out Text header, out _));
        Play();
        panel.SetStartConditions(Make<ConditionsDrillingCheckList>(null, "_closeParameter", CloseParameter.Мягкий));
        // The direct sign is set outright, with no drilling to reach it.
        Set(logic, "_isDirectSignDetected", true);

        valve2.ChangeState();
        Player.Run(3.1f);
        list.CheckValveStep10();
        list.CheckPUGStep10();
        // If the throttle is shut before the pipe preventer, the score is 0 of 68.5. Shut after,
        // it is 4.
        if (throttleFirst) throttle.SetValue(0);
        list.CheckThrottleStep10();
        trub.ChangeState();
        Player.Run(10.1f);
        list.CheckPPGStep10();
        throttle.SetValue(0);
        list.CheckThrottleStep10();
        list.Final();

        Assert.Equal("Чек-лист бурильщика." + Environment.NewLine + $"Получено {points} баллов из 68.5", header.text);
    }
}
