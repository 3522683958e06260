/*
 * Builds a supervisor exam scene from components wired by reflection, then checks what applying
 * the scenario's start conditions does to it. The base constructor creates pumps, dials, sensors,
 * preventers, valves, panel, checklist, report and charts. It fills their serialized fields by
 * name and hooks their events together. StartExam then plays the scene and calls SetConditions on
 * the record. The test sets a few record fields, starts the exam, checks panel labels, mnemo
 * values, valve and button states, sensor pressures and chart points, then advances time. Anything
 * written to Console.Error during the test is captured in Errors and must stay empty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Scenarios;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using XCharts.Runtime;
using Xunit;

/// <summary>The supervisor's scene: mnemo, pumps, throttles, valves, charts, checklist and report, wired as the editor would.</summary>
public abstract class SupervisorScene : SceneTest, System.IDisposable
{
    protected readonly PumpsLogicSupervisor Logic;
    protected readonly StartConditionsSupervisor Record;
    protected readonly ConditionsSupervisor Panel;
    protected readonly SupervisorCheckList CheckList;
    protected readonly Report Report;
    protected readonly PumpMM Pump1, Pump2;
    protected readonly ToggleState Toggle1, Toggle2;
    protected readonly PumpBushing Bushing1;
    protected readonly RadialController Throttle1, Throttle2, PipeDial, AnnulusDial;
    protected readonly PressureSensorAnalog PipeSensor, AnnulusSensor;
    protected readonly MenuValue Depth, Volume, Density, PipeMenu, AnnulusMenu;
    protected readonly PreventerState Pug, Trub, Gluh, Valve2;
    /// <summary>
    /// Four throttle valves: the first two are handed to the setter as throttle 1's, the last two
    /// as throttle 2's.
    /// </summary>
    protected readonly ValveState[] ThrottleValves, LineValves;
    protected readonly Winch Winch;
    protected readonly Button Locked, DensityButton;
    protected readonly Text Strokes;
    protected readonly List<LineChart> Charts = new List<LineChart>();

    /// <summary>What the scene logged as errors (exceptions in Start, Update and coroutines).</summary>
    protected readonly System.IO.StringWriter Errors = new System.IO.StringWriter();
    /// <summary>
    /// Keeps the original error writer so Dispose can restore it; otherwise later tests would keep
    /// writing into this instance's Errors.
    /// </summary>
    private readonly System.IO.TextWriter _console = System.Console.Error;

    public void Dispose() => System.Console.SetError(_console);

    protected SupervisorScene()
    {
        // Redirected before any component exists, so errors from construction, Start, Update and
        // coroutines all land in Errors, which the test expects to be empty.
        System.Console.SetError(Errors);
        // Made with Make rather than Add, so its null serialized fields are not filled with
        // placeholder children.
        var drill = Make<PumpsLogic>();
        drill.IsSupervisor = true; // the driller's logic stays idle in this exam
        Logic = Add<PumpsLogicSupervisor>();
        // Both pumps share the same driller logic. Logic is assigned just above because MakePump's
        // listeners call into it.
        Pump1 = MakePump(1, drill, out Toggle1);
        Pump2 = MakePump(2, drill, out Toggle2);
        Bushing1 = Add<PumpBushing>("_pump", Pump1, "_enabledObjects", Objects(5));
        var bushing2 = Add<PumpBushing>("_pump", Pump2, "_enabledObjects", Objects(5));
        // Throttle dials top out at 100 and pressure dials at 1000; every dial starts at a minimum
        // angle of -270.
        Throttle1 = Dial(100); Throttle2 = Dial(100); PipeDial = Dial(1000); AnnulusDial = Dial(1000);
        Depth = Add<MenuValue>(); Volume = Add<MenuValue>(); Density = Add<MenuValue>();
        PipeMenu = Add<MenuValue>(); AnnulusMenu = Add<MenuValue>();
        PipeSensor = Add<PressureSensorAnalog>(); AnnulusSensor = Add<PressureSensorAnalog>();
        // Each sensor's event feeds both its menu value and its dial, which is how AnnulusMenu
        // comes to show "22.00" after the first frame.
        Get<FloatEvent>(PipeSensor, "_event").AddListener(PipeMenu.OnValueChanged);
        Get<FloatEvent>(PipeSensor, "_event").AddListener(PipeDial.SetValue);
        Get<FloatEvent>(AnnulusSensor, "_event").AddListener(AnnulusMenu.OnValueChanged);
        Get<FloatEvent>(AnnulusSensor, "_event").AddListener(AnnulusDial.SetValue);
        Pug = Add<PreventerState>(); Trub = Add<PreventerState>();
        Gluh = Add<PreventerState>("_isOpen", true);
        var valve1 = Add<PreventerState>("_isPreventer", false, "_mnemoValve", Add<ValveState>());
        Valve2 = Add<PreventerState>("_isPreventer", false, "_mnemoValve", Add<ValveState>());
        ThrottleValves = Enumerable.Range(0, 4).Select(_ => Add<ValveState>("_isOpen", true)).ToArray(); // left open in the scene
        // Line valves start closed and open; the setter is given the states true and false, so
        // after the exam starts they read true and false, each the opposite of its initial state.
        LineValves = new[] { Add<ValveState>(), Add<ValveState>("_isOpen", true) };
        Locked = Make<Button>();
        DensityButton = Make<Button>();
        Strokes = Make<Text>();
        Add<PumpStepCounter>("_pump1", Pump1, "_pump2", Pump2, "_stepsTexts", new[] { Strokes });
        Panel = Add<ConditionsSupervisor>("_menuActivator", Add<ConditionsMenuActivator>());
        // Fourteen panel slots each get their own element; only the "_throttle" slot is flagged as
        // a throttle element.
        foreach (string field in new[] { "_wellDepth", "_liquidVolume", "_fluidDensity", "_pump1Bushing", "_pump2Bushing", "_pump1Speed", "_pump2Speed", "_pump1Pressure", "_pump2Pressure", "_pump1Consumption", "_pump2Consumption", "_throttle", "_pipePressure", "_annularPressure" })
            Set(Panel, field, Add<ConditionElementSupervisor>("_isThrottle", field == "_throttle"));
        // Hidden here, so the test's check that the panel is active shows that starting the exam
        // opened it.
        Panel.gameObject.SetActive(false);
        RadialController pugDial = Dial(300), manifoldDial = Dial(300), batteryDial = Dial(300);
        Winch = Add<Winch>("_wellDepth", Depth, "_maxHigh", 40f);
        var mnemo = Add<SupervisorConditionsToMnemo>("_wellDepth", Depth, "_fluidVolume", Volume, "_solutionDensity", Density,
            "_weightOnHook", Add<MenuValue>(), "_winchHeight", Winch, "_gasContent", Add<MenuValue>(), "_throttle1", Throttle1,
            "_throttle2", Throttle2, "_pipePressure", PipeSensor, "_annularPressure", AnnulusSensor, "_pugPressure", pugDial,
            "_manifoldPressure", manifoldDial, "_batteryPressure", batteryDial, "_airPressure", Dial(300), "_pugPreventer", Pug,
            "_trubPreventer", Trub, "_gluhPreventer", Gluh, "_valve1", valve1, "_valve2", Valve2, "_pipePressureMenu", PipeMenu,
            "_annularPressureMenu", AnnulusMenu, "_pump1Bushing", Bushing1, "_pump2Bushing", bushing2, "_pumpsLogic", Logic,
            "_pressureBattery", Add<PressureBattery>("_controller", batteryDial), "_pressurePvo", Add<PressurePVO>("_controller", pugDial),
            "_pressureManifold", Add<PressureManifold>("_controller", manifoldDial), "_buttonDisabler", Add<DisableAllButtons>("_buttons", new[] { Locked }));
        var setter = Add<SupervisorValvesStateSetter>("_valves", LineValves, "_valvesStates", new[] { true, false },
            "_valvesThrottle1", ThrottleValves.Take(2), "_valvesThrottle2", ThrottleValves.Skip(2));
        // Inactive template for report rows: a ReportStep with Title and Result texts as children.
        var prefab = new GameObject("Step");
        prefab.SetActive(false);
        var step = prefab.AddComponent<ReportStep>();
        Set(step, "_titleText", Make<Text>("Title", prefab));
        Set(step, "_resultText", Make<Text>("Result", prefab));
        CheckList = Add<SupervisorCheckList>("_pumpsLogic", Logic, "_pumps", new[] { Pump1, Pump2 }, "_valve2", Valve2,
            "_throttles", new[] { Throttle1, Throttle2 }, "_pipePressure", Get<TMP_Text>(PipeDial, "_tmp"), "_kpPressure", Get<TMP_Text>(AnnulusDial, "_tmp"));
        Report = Add<Report>("_elementPrefab", prefab, "_supervisorCheckList", CheckList, "_reporterToLms", Add<ReporterToLMS>(), "_reportToDesktop", Add<ReportToDesktop>());
        // The checklist and report reference each other, so the checklist's report is set only
        // after Report exists.
        Set(CheckList, "_report", Report);
        // Chart() calls run in argument order, so Charts holds throttles, liquid level, pumps,
        // manometer, plast and weak plast charts at indexes 0 to 5; Charts[4] is the plast
        // pressure chart.
        var charts = Add<ChartsController>("_throttlesChart", Add<ThrottlesChart>("_lineChart", Chart(), "_throttle1", Throttle1, "_throttle2", Throttle2),
            "_liquidLevelChart", Add<LiquidLevelChart>("_lineChart", Chart(), "_liquidLevel", Volume),
            "_pumpsChart", Add<PumpsChart>("_lineChart", Chart(), "_pump1", Pump1, "_pump2", Pump2),
            "_manometerPressuresChart", Add<ManometerPressuresChart>("_lineChart", Chart(), "_pipePressure", PipeSensor, "_annularPressure", AnnulusSensor),
            "_plastPressureChart", Add<PlastPressureChart>("_lineChart", Chart(), "_pumpsLogic", Logic),
            "_weakPlastPressureChart", Add<WeakPlastPressureChart>("_lineChart", Chart(), "_pumpsLogic", Logic));
        // Logic was created early with Add, so its collaborators are assigned here once they all
        // exist.
        Fields(Logic, "_pump1", Pump1, "_pump2", Pump2, "_pressureTrub", PipeSensor, "_pressureZatrub", AnnulusSensor,
            "_throttles", new[] { Throttle1, Throttle2 }, "_fluidDensity", Density, "_fluidVolume", Volume, "_fluidInSpeed", Add<MenuValue>(),
            "_report", Report, "_charts", charts, "_throttleValves", ThrottleValves, "_conditionsSupervisor", Panel, "_checkList", CheckList,
            "_valve2", Valve2, "_buttonChangeLiquidDensity", DensityButton);
        // Each throttle change reaches both the logic and the checklist's decision check.
        foreach (var dial in new[] { Throttle1, Throttle2 })
        {
            dial._myEvent.AddListener(Logic.ThrottleStateChanged);
            dial._myEvent.AddListener(CheckList.CheckMakeDecisionReactionThrottle);
        }
        foreach (var pump in new[] { Pump1, Pump2 }) pump._eventSupervisor.AddListener(CheckList.CheckDisablePumpReaction);
        // Valve 2's event drives the logic's SealWell and two checklist checks.
        Valve2.Event.AddListener(Logic.SealWell);
        Valve2.Event.AddListener(CheckList.CheckCloseValveReaction);
        Valve2.Event.AddListener(CheckList.CheckMakeDecisionReactionValve);
        // Created last so that every component it references already exists.
        Record = Add<StartConditionsSupervisor>("_conditionsSupervisor", Panel, "_conditionsToMnemo", mnemo, "_valvesStateSetter", setter, "_pumpsLogic", Logic);
        // Scenario start values: the test expects depth 2000, volume 2.7 and density 1200 on the
        // mnemo, pipe 10 and annulus 22 on the sensors, and 250 as the plast chart's first value.
        Record._wellDepth = 2000; Record._liquidVolume = 2.7f; Record._fluidDensity = 1200; Record._plastPressure = 250;
        Record._pump1Bushing = Record._pump2Bushing = PumpBush._170; Record._pipePressure = 10; Record._annularPressure = 22;
        Record.V_pov = 500; Record.V_BK = 1500; Record.V_KP = 2000; Record.V_OS = 1000; Record.V_OK = 1000; Record.H_OK = 1000;
        Record._hydroFracturingPressure = 5000;
    }

    /// <summary>The scene loads, the supervisor's mode is chosen (IsSupervisor) and the scenario's start conditions applied.</summary>
    protected void StartExam()
    {
        Play();
        Logic.IsSupervisor = true;
        Record.SetConditions();
    }

    /// <summary>Kill fluid 1400 set, throttle open and pump 1 at 120 strokes a minute (two a second).</summary>
    protected void StartKill(int emergency = 0)
    {
        // Set before StartExam, so it is already in place when SetConditions runs.
        Record._emergencyIndex = emergency;
        StartExam();
        Density.OnValueChanged(1400);
        Logic.SetNewDensity(DensityButton);
        PumpOn(120);
    }

    /// <summary>The trainee opens the throttle, sets the pump's speed and switches it on.</summary>
    protected void PumpOn(float speed, float throttle = 100)
    {
        // The throttle is opened before the pump is switched on. Toggle1 is the toggle whose event
        // MakePump wired to ChangePumpState(1).
        Throttle1.SetValue(throttle);
        Pump1.ChangePumpSpeed(speed);
        Toggle1.ChangeState();
    }

    /// <summary>
    /// Header is the report's total points text; ReportRows counts the rows placed under its
    /// element parent.
    /// </summary>
    protected string Header => Get<Text>(Report, "totalPoints").text;
    protected int ReportRows => Get<Transform>(Report, "_parentForElements").childCount;

    /// <summary>
    /// Makes the component with the given name/value pairs. Each serialized field still null then
    /// gets a child GameObject named after the field: a GameObject field gets that holder with a
    /// Button on it, TMP_Text gets a TextMeshProUGUI, Transform types get the holder's transform,
    /// and the listed UI and audio types get a component of that type. Fields of any other type
    /// stay null. The dials' _tmp text and the valves' _openState button used in the tests come
    /// from here.
    /// </summary>
    protected T Add<T>(params object[] fields) where T : Component
    {
        T component = Make<T>(null, fields);
        foreach (FieldInfo field in Serialized(typeof(T)).Where(f => f.GetValue(component) == null))
        {
            var holder = new GameObject(field.Name);
            holder.transform.SetParent(component.transform);
            System.Type type = field.FieldType;
            if (type == typeof(GameObject)) { holder.AddComponent<Button>(); field.SetValue(component, holder); }
            else if (type == typeof(TMP_Text)) field.SetValue(component, holder.AddComponent<TextMeshProUGUI>());
            else if (typeof(Transform).IsAssignableFrom(type)) field.SetValue(component, holder.transform);
            else if (new[] { typeof(Text), typeof(Button), typeof(InputField), typeof(Scenario_Trigger), typeof(AudioSource) }.Contains(type))
                field.SetValue(component, holder.AddComponent(type));
        }
        return component;
    }

    protected void Fields(object target, params object[] fields)
    {
        // Reads name/value pairs; an odd count makes fields[i + 1] throw IndexOutOfRangeException.
        for (int i = 0; i < fields.Length; i += 2) Set(target, (string)fields[i], fields[i + 1]);
    }

    /// <summary>
    /// Looks in serialized fields first, then in non-public instance fields of the runtime type.
    /// First throws if no field has the name, and the cast throws if the stored value is of another
    /// type.
    /// </summary>
    protected static T Get<T>(object target, string field) =>
        (T)Serialized(target.GetType()).Concat(target.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)).First(f => f.Name == field).GetValue(target);

    /// <summary>
    /// Public fields plus fields marked [SerializeField]; the attribute lookup ignores inheritance.
    /// </summary>
    private static IEnumerable<FieldInfo> Serialized(System.Type type) =>
        type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField), false));

    protected static List<GameObject> Objects(int count) => Enumerable.Range(0, count).Select(_ => new GameObject()).ToList();

    private RadialController Dial(float max) => Add<RadialController>("_minAngle", -270f, "maxValue", max);

    /// <summary>
    /// Two line series and both axes are added; each chart is also recorded in Charts for the
    /// assertions.
    /// </summary>
    private LineChart Chart()
    {
        var chart = Make<LineChart>();
        chart.AddSerie<Line>();
        chart.AddSerie<Line>();
        chart.AddChartComponent<XAxis>();
        chart.AddChartComponent<YAxis>();
        Charts.Add(chart);
        return chart;
    }

    /// <summary>
    /// Creates two toggles per pump, wired to ChangePumpState(1) and ChangePumpState(2). The pump's
    /// supervisor event forwards its index to Logic.PumpStateChanged. Only the first toggle is
    /// returned.
    /// </summary>
    private PumpMM MakePump(int index, PumpsLogic drill, out ToggleState toggle1)
    {
        ToggleState one = Add<ToggleState>(), two = Add<ToggleState>();
        var pump = Add<PumpMM>("_pumpIndex", index, "_toggle1", one, "_toggle2", two, "_pumpsLogic", drill);
        one.Event.AddListener(() => pump.ChangePumpState(1));
        two.Event.AddListener(() => pump.ChangePumpState(2));
        pump._eventSupervisor.AddListener(() => Logic.PumpStateChanged(index));
        toggle1 = one;
        return pump;
    }
}

public class SupervisorStartTests : SupervisorScene
{
    [Fact]
    public void S1_SetConditions_FillsPanelMnemoValvesAndStartsLogic()
    {
        Record._throttle = Throttle._2;
        Record._ppgTrubState = true;  // differs from the mnemo: flipped
        Record._ppgGluhState = true;  // already so: left alone
        Record._winchHeight = 5;
        StartExam();

        // Reads the value text of the panel element stored in the given slot.
        Text Label(string field) => Get<Text>(Get<ConditionElementSupervisor>(Panel, field), "_valueText");
        Assert.True(Panel.gameObject.activeSelf);
        Assert.Equal("2000", Label("_wellDepth").text);
        Assert.Equal("2.7", Label("_liquidVolume").text);
        Assert.Equal("170", Label("_pump1Bushing").text);
        Assert.Equal("Дроссель 2", Label("_throttle").text);
        Assert.Equal(1, Panel.Throttle); // kept: the throttle lines are closed before the logic reads them
        Assert.True(Get<ConditionsMenuActivator>(Panel, "_menuActivator").IsSupervisorMode);

        Assert.Equal(new[] { 2000f, 2.7f, 1200f }, new[] { Depth.Value, Volume.Value, Density.Value });
        Assert.Equal(5f, Winch.CurrentHigh);
        Assert.True(Trub.IsOpen);
        Assert.False(Pug.IsOpen);
        Assert.True(Gluh.IsOpen);
        Assert.True(Valve2.IsOpen);
        Assert.True(Get<ValveState>(Valve2, "_mnemoValve").IsOpen);
        Assert.False(Locked.interactable);

        // The conditions set a 170 bushing, and a later SetPumpBushing(0) from the trainee leaves
        // it at 170.
        Assert.Equal(170, Pump1.CurrentBushing.Diameter);
        Bushing1.SetPumpBushing(0);
        Assert.Equal(170, Pump1.CurrentBushing.Diameter);

        Assert.Equal(new[] { true, false }, LineValves.Select(v => v.IsOpen));
        Assert.All(ThrottleValves, v => Assert.False(v.IsOpen));
        // Every line and throttle valve's open button is disabled after the conditions are
        // applied.
        Assert.All(LineValves.Concat(ThrottleValves), v => Assert.False(Get<GameObject>(v, "_openState").GetComponent<Button>().interactable));

        // One 0.02 s frame lets the sensors publish. Each chart then holds a single point with x
        // 0, and the plast chart's y is 250, the record's plast pressure.
        Player.Frame(0.02f);
        Assert.Equal(10f, PipeSensor.CurrentValue, 2);
        Assert.Equal(22f, AnnulusSensor.CurrentValue, 2);
        Assert.Equal("22.00", AnnulusMenu.ValueText);
        Assert.All(Charts, chart => Assert.Equal(0, chart.series[0].data.Single().data[0]));
        Assert.Equal(250, Charts[4].series[0].data[0].data[1]);
        Player.Run(60, 0.5f); // shut in: both pressures creep up 0.5 a minute
        Assert.Equal(10.5f, PipeSensor.CurrentValue, 2);
        Assert.Equal(22.5f, AnnulusSensor.CurrentValue, 2);
        Assert.Equal("", Errors.ToString());
    }
}
