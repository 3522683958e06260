/*
 * Drives scenarios built from step objects under a ScenarioEditor and checks step order, timing,
 * records and the stop on failure. It also checks waiter components that switch a Scenario_Trigger
 * when a watched source is in range. Step adds an inactive child step, and the editor activates
 * steps one by one, so progress is read from which step objects are active. A wait group completes
 * when its Scenario_wait_value sees a value within A..B; here a change to an unwatched
 * Scenario_value in the meantime is recorded as a wrong action. Time advances through Player.Run
 * and Player.Frame, and records are read from the editor's ReportStorage.
 */
using System.Linq;
using Scenarios;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScenarioTests : SceneTest
{
    private T Step<T>(ScenarioEditor editor) where T : Component
    {
        // Steps start inactive, so only the editor decides when each one runs.
        var step = Make<T>(typeof(T).Name, editor.gameObject);
        step.gameObject.SetActive(false);
        return step;
    }

    /// <summary>
    /// Each MenuValue gets its own Text to display into.
    /// </summary>
    private MenuValue Gauge() => Make<MenuValue>(null, "_text", Make<Text>());

    [Fact]
    public void E1_ScenarioEditor_RunsScriptWaiterAndGroupStepsInOrder()
    {
        var editor = Make<ScenarioEditor>("Scenario");
        editor.Напоминалка = Obj("Reminder");
        editor.Напоминалка_текст = Make<Text>("ReminderText");
        var flag = Make<Scenario_Trigger>("Flag");
        // The script step runs at Play and switches the flag on before the waiter starts.
        Step<Scenario_step_script>(editor).m_MyEvent.AddListener(flag.On);
        var waiter = Step<Scenario_step_waiter>(editor);
        // At time scale 2 a 4-second delay passes after about 2 seconds of run time. 0.02 plus 1.9
        // gives 1.92, still waiting; adding 0.12 reaches 2.04, and the waiter hands over to the
        // group.
        waiter.delay = 4;
        var group = Step<Scenario_wait_group_values>(editor);
        group.ToReportString = "Давление выставлено";
        var pressure = Make<Scenario_value>(null, "comment", "Давление");
        var valve = Make<Scenario_value>(null, "comment", "Задвижка");
        // The group waits for pressure between 2 and 5; no step watches the valve.
        Make<Scenario_wait_value>(group.gameObject, "_value", pressure, "A", 2f, "B", 5f);
        Time.timeScale = 2;
        Play();
        Assert.True(flag.on);
        Assert.False(waiter.gameObject.activeSelf);
        Player.Frame(0.02f);

        Assert.True(waiter.gameObject.activeSelf);
        Player.Run(1.9f);
        Assert.True(waiter.gameObject.activeSelf);
        Assert.False(group.gameObject.activeSelf);
        Player.Run(0.12f);
        Assert.False(waiter.gameObject.activeSelf);
        Assert.True(group.gameObject.activeSelf);

        Player.Run(0.6f);
        // Changing an unwatched value during the group adds one wrong-action record naming the
        // valve's comment.
        valve.SetValue(1);
        Assert.Equal("Неверные действия с объектом :Задвижка. ", Assert.Single(editor.ReportStorage.ReportStorageEffextsList).definition_description);
        Player.Run(0.6f);
        // 7 is outside 2..5, so the group keeps waiting and no reminder is shown.
        pressure.SetValue(7);
        Assert.False(editor.Напоминалка.activeSelf);
        Player.Frame(0.02f);
        Assert.True(group.gameObject.activeSelf);
        Assert.False(editor.isFinished);

        // 5 equals B and counts as in range, so the group completes and records its report string
        // as passed. The editor reports finished only one frame later.
        pressure.SetValue(5);
        Player.Frame(0.02f);
        Assert.False(group.gameObject.activeSelf);
        var record = Assert.Single(editor.ReportStorage.ReportStorageStepsList);
        Assert.Equal(("Давление выставлено", 1f), (record.definition_description, record.passed));
        Assert.False(editor.isFinished);
        Player.Frame(0.02f);
        Assert.True(editor.isFinished);
    }

    /// <summary>A scenario whose steps are wait groups, each waiting for its value within A..B.</summary>
    private ScenarioEditor Groups(params (Scenario_value value, float a, float b)[] waits)
    {
        var editor = Make<ScenarioEditor>("Scenario");
        editor.Напоминалка = Obj("Reminder");
        editor.Напоминалка_текст = Make<Text>("ReminderText");
        foreach (var (value, a, b) in waits)
        {
            var group = Step<Scenario_wait_group_values>(editor);
            group.ToReportString = value.comment + " " + a + ".." + b;
            Make<Scenario_wait_value>(group.gameObject, "_value", value, "A", a, "B", b);
        }
        return editor;
    }

    [Fact]
    public void E1_NextGroupWatchingTheSameValue_TakesItsChangeAsRight()
    {
        var density = Make<Scenario_value>(null, "comment", "Плотность раствора");
        // Both groups watch the same density. 1.2 completes the first group, and the later 1.32
        // falls in the second group's 1.30..1.34 instead of counting as a wrong action.
        var editor = Groups((density, 1.18f, 1.22f), (density, 1.30f, 1.34f));
        Play();
        Player.Run(1.1f);
        density.SetValue(1.2f);
        Player.Run(2);
        density.SetValue(1.32f);
        Player.Run(0.1f);

        Assert.Empty(editor.ReportStorage.ReportStorageEffextsList);
        // Floats print in their shortest form, so 1.30 appears as 1.3 in the report string.
        Assert.Equal(new[] { "Плотность раствора 1.18..1.22", "Плотность раствора 1.3..1.34" },
            editor.ReportStorage.ReportStorageStepsList.Select(r => r.definition_description));
        Assert.True(editor.isFinished);
    }

    [Fact]
    public void E1_ScenarioRecords_ReachTheLmsStatement()
    {
        var xapi = Make<xAPI>(null, "_endpoint", Serve() + "/xapi/statements", "_activityId", "http://example.invalid/simulator");
        var lms = Make<ReporterToLMS>(null, "_xAPI", xapi, "_isReportNeeded", true);
        var pressure = Make<Scenario_value>(null, "comment", "Давление");
        var valve = Make<Scenario_value>(null, "comment", "Задвижка");
        var editor = Groups((pressure, 2, 5));
        // The xAPI component reads records from this editor, so its steps and wrong actions appear
        // as separate step and effect lists in the statement.
        Set(xapi, "_scenarioEditor", editor);
        Play();
        Player.Run(1.1f);
        valve.SetValue(1);
        Player.Run(1.1f);
        pressure.SetValue(3);
        Player.Run(0.1f);
        lms.SendReport();

        var extensions = Statement()["context"]["extensions"];
        Assert.Equal("Давление 2..5", (string)Assert.Single(extensions["http://example.invalid/simulator/steps"])["definition_description"]);
        Assert.Equal("Неверные действия с объектом :Задвижка. ", (string)Assert.Single(extensions["http://example.invalid/simulator/effects"])["definition_description"]);
    }

    [Fact]
    public void E1_SupervisorFailure_StopsFurtherSteps()
    {
        var editor = Make<ScenarioEditor>("Scenario");
        var checkList = Make<SupervisorCheckList>();
        // The script step hands the editor to the supervisor checklist, so a failure reported
        // there can stop this scenario.
        Step<Scenario_step_script>(editor).m_MyEvent.AddListener(() => checkList.SetScenario(editor));
        Step<Scenario_step_waiter>(editor).delay = 1;
        var next = Step<Scenario_step_waiter>(editor);
        var row = Make<ReportStep>("Row");
        row.gameObject.SetActive(false);
        Set(row, "_titleText", Make<Text>("Title", row.gameObject));
        Set(row, "_resultText", Make<Text>("Result", row.gameObject));
        var header = Make<Text>("Header");
        Set(checkList, "_report", Make<Report>(null, "_reporterToLms", Make<ReporterToLMS>(), "_finishButton", Make<Button>(),
            "_pauseButton", Make<Button>(), "_backGround", Obj("Back"), "totalPoints", header, "_elementPrefab", row.gameObject,
            "_parentForElements", Root.transform, "_supervisorCheckList", checkList, "_inputFIO", Obj("Fio")));
        Play();

        // The failure must finish the scenario and keep the next waiter from starting, even after
        // the first waiter's 1-second delay has passed. The header then starts with the supervisor
        // failure text.
        checkList.ProvalDumpingList();
        Player.Run(1.1f);

        Assert.True(editor.isFinished);
        Assert.False(next.gameObject.activeSelf);
        Assert.StartsWith("Чек-лист супервайзера. ПРОВАЛ.", header.text);
    }

    [Fact]
    public void E1_Waiters_SwitchTheirTriggersWithTheirSources()
    {
        Scenario_Trigger Trigger(string name) => Make<Scenario_Trigger>(name);
        var logic = Make<PumpsLogic>(null, "_trubPressureInput", Make<InputCheckClass>(), "_zatrubPressureInput", Make<InputCheckClass>(),
            "_pTrub", Gauge(), "_annularPressure", Gauge());
        // Disabled components get no per-frame Update, so the flags and states the test sets stay
        // as set.
        logic.enabled = false;
        var preventer = Make<PreventerState>();
        preventer.enabled = false;
        var stabilization = Make<StabilizationPressure>(null, "_trub", Make<PressureSensorAnalog>(), "_zatrub", Make<PressureSensorAnalog>(),
            "_valve2", preventer, "_pumpsLogic", logic);
        Scenario_Trigger direct = Trigger("Direct"), indirect = Trigger("Indirect"), flow = Trigger("Flow"), noFlow = Trigger("NoFlow"), stable = Trigger("Stable"),
            lampOn = Trigger("LampOn"), load = Trigger("Load");
        var signs = Make<WaitSigns>(null, "_directSignTrigger", direct, "_indirectSignTrigger", indirect, "_pumpsLogic", logic);
        MenuValue fluidOut = Gauge(), axialLoad = Gauge();
        var fluid = Make<WaitFluidSpeed>(null, "_trigger", flow, "_triggerZero", noFlow, "_fluidSpeedOut", fluidOut);
        var waitStable = Make<WaitStabilization>(null, "_trigger", stable, "_stabilization", stabilization);
        var lamp = Obj("Lamp");
        var winch = Make<WinchWaiter>(null, "_trigger", lampOn, "_lamp", lamp);
        var drive = Make<WinchDriveWaiter>(null, "_minValue", 10f, "_maxValue", 20f, "_trigger", load, "_axialLoad", axialLoad);
        var radial = Make<RadialController>(null, "_controllerTransform", Obj("Dial").transform, "_minAngle", -135f, "_maxAngle", 135f, "maxValue", 100f);
        var inRange = Make<WaitValueRadial>(null, "_minValue", 40f, "_maxValue", 60f, "_controller", radial);
        // The dial calls the range waiter on each change, so setting its value is enough to switch
        // that waiter's trigger.
        radial._myEvent.AddListener(inRange.Check);
        Play();
        // These three waiters are switched into checking by flags, while the winch, drive and dial
        // waiters are driven by the explicit calls below.
        signs.IsCheck = fluid.Check = waitStable.IsCheck = true;
        Set(logic, "_isIndirectSignDetected", true);
        fluidOut.OnValueChanged(0.6f);
        stabilization.Init(0);
        stabilization.StartStabilization(0);
        lamp.SetActive(false);
        winch.Check();
        axialLoad.OnValueChanged(20);
        drive.Check();
        radial.SetValue(50);
        Player.Frame(0.02f);
        bool[] Read() => new[] { direct.on, indirect.on, flow.on, noFlow.on, stable.on, lampOn.on, load.on, inRange.GetComponent<Scenario_Trigger>().on };
        // After one frame only the indirect sign is detected and 0.6 flow out sets the flow
        // trigger. Stabilization has just started and the lamp is off. A load of 20 is within
        // 10..20, and 50 is within 40..60 on the dial.
        Assert.Equal(new[] { false, true, true, false, false, false, true, true }, Read());

        // The direct sign now joins the indirect one, and 0.5 flow out switches flow off and
        // no-flow on. 2.1 seconds completes stabilization and the lit lamp sets its trigger. 20.5
        // is past 20 and 61 is past 60, turning those two triggers off.
        Set(logic, "_isDirectSignDetected", true);
        fluidOut.OnValueChanged(0.5f);
        Player.Run(2.1f);
        lamp.SetActive(true);
        winch.Check();
        axialLoad.OnValueChanged(20.5f);
        drive.Check();
        radial.SetValue(61);
        Assert.Equal(new[] { true, true, false, true, true, true, false, false }, Read());
    }
}
