// The start: plays Unity's part for the driller's exam. It builds the exam scene in code with the
// real classes, wires it as the scene does, activates it and runs frames through the stand-in.
// Usage: dotnet run --project example [-- "Surname Name"]
using System;
using System.IO;
using Scenarios;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Root for every object that Make and Obj create without a parent. Main deactivates it before
    /// building and reactivates it only once every field is wired, so the components are enabled
    /// with their wiring already complete.
    /// </summary>
    private static readonly GameObject Scene = new GameObject("DrillerExam");

    /// <summary>A new object under parent (the scene by default) holding a T, its serialized fields set from pairs of name and value.</summary>
    private static T Make<T>(GameObject parent, params object[] fields) where T : Component =>
        Set(Obj(typeof(T).Name, parent).AddComponent<T>(), fields);

    /// <summary>A new empty object under parent (the scene by default).</summary>
    private static GameObject Obj(string name = "Object", GameObject parent = null)
    {
        // The object is named after the component type, so each PumpMM, for example, sits on an
        // object called PumpMM.
        var gameObject = new GameObject(name);
        // A null parent puts the object directly under the scene root.
        gameObject.transform.SetParent((parent ?? Scene).transform);
        return gameObject;
    }

    /// <summary>Sets serialized fields, as the editor does, from pairs of name and value.</summary>
    private static T Set<T>(T target, params object[] fields)
    {
        // The arguments are read in pairs: an even index holds the field name and the next index
        // holds its value. For example, ("_value", 0f) sets _value to 0. An odd count reads past
        // the end and throws IndexOutOfRangeException, and a name that is not a string throws
        // InvalidCastException.
        for (int i = 0; i < fields.Length; i += 2) Player.Set(target, (string)fields[i], fields[i + 1]);
        return target;
    }

    /// <summary>
    /// Each menu value gets its own Text, and its _event defaults to an empty FloatEvent rather
    /// than null.
    /// </summary>
    private static MenuValue Value(float value = 0, FloatEvent changed = null) =>
        Make<MenuValue>(null, "_text", Make<Text>(null), "_value", value, "_event", changed ?? new FloatEvent());

    private static ToggleState Toggle() => Make<ToggleState>(null, "_stateOn", Obj(), "_stateOff", Obj(), "_isLampPresence", false,
        "_triggerOn", Make<Scenario_Trigger>(null), "_triggerOff", Make<Scenario_Trigger>(null));

    /// <summary>
    /// Every preventer starts with _isOpen true and has its own lamps, buttons and triggers.
    /// </summary>
    private static PreventerState Preventer() => Make<PreventerState>(null, "_isOpen", true, "_lampOpen", Obj(),
        "_lampClose", Obj(), "_buttonOn", Make<Button>(null), "_buttonOff", Make<Button>(null),
        "_triggerOn", Make<Scenario_Trigger>(null), "_triggerOff", Make<Scenario_Trigger>(null));

    /// <summary>A pump with its on and off toggles and its liner choice.</summary>
    private static PumpMM Pump(int index, PumpsLogic logic, out ToggleState on)
    {
        ToggleState off = Toggle();
        on = Toggle();
        var pump = Make<PumpMM>(null, "_pumpIndex", index, "_toggle1", on, "_toggle2", off, "_pumpsLogic", logic);
        // The on toggle asks for pump state 1 and the off toggle for state 2. Main later switches
        // the pumps on through the returned on toggle.
        on.Event.AddListener(() => pump.ChangePumpState(1));
        off.Event.AddListener(() => pump.ChangePumpState(2));
        // Main keeps no reference to the liner choice; it reaches its pump only through _pump.
        Make<PumpBushing>(null, "_pump", pump, "_enabledObjects", new[] { Obj(), Obj(), Obj(), Obj(), Obj() });
        return pump;
    }

    /// <summary>
    /// The returned event's only listener is the menu value's OnValueChanged. A
    /// PressureSensorAnalog given this event therefore shows every CurrentValue it is set to on
    /// that menu value.
    /// </summary>
    private static FloatEvent Shows(MenuValue value)
    {
        var changed = new FloatEvent();
        changed.AddListener(value.OnValueChanged);
        return changed;
    }

    public static void Main(string[] args)
    {
        // The arguments are joined with spaces, so an unquoted Surname Name still gives one name,
        // "Surname Name".
        string name = args.Length > 0 ? string.Join(" ", args) : "Иванов Иван Иванович";
        // The desktop a desktop system has; the report is saved there.
        string desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop, Environment.SpecialFolderOption.Create);
        Scene.SetActive(false);

        var logic = Make<PumpsLogic>(null);
        PumpMM pump1 = Pump(1, logic, out ToggleState on1), pump2 = Pump(2, logic, out ToggleState on2);
        MenuValue fluidIn = Value(), fluidOut = Value(), level = Value(), pTrub = Value(), annular = Value();
        // pTrub and annular are later handed to the pump logic as well, so the logic and the
        // sensors write to the same displays.
        var pipe = Make<PressureSensorAnalog>(null, "_event", Shows(pTrub));
        var ring = Make<PressureSensorAnalog>(null, "_event", Shows(annular));
        // minValue stays 0, so by currentValue the angle 135 gives 0 and -135 gives 100. The unset
        // start angle of 0 gives |0-135|/270 = 0.5, which is 50.
        var throttle = Make<RadialController>(null, "_minAngle", -135f, "_maxAngle", 135f, "maxValue", 100f);
        // SetRotation always writes _controllerTransform, so without this line the dial's Start
        // would fail on a null transform.
        Set(throttle, "_controllerTransform", throttle.transform);
        PreventerState pug = Preventer(), trub = Preventer(), gluh = Preventer(), valve2 = Preventer();

        var panel = Make<Conditions>(null);
        // Each of the ten condition fields gets its own element, and each element shows its value
        // in a Text. Both the element and its Text are children of the panel's object.
        foreach (string field in new[] { "_axialLoad", "_rotationSpeed", "_fluidDensity", "_throttle", "_pump1Bushing", "_pump2Bushing", "_pump1Speed", "_pump2Speed", "_closeParameter", "_throttleDegree" })
            Set(panel, field, Make<ConditionElement>(panel.gameObject, "_valueText", Make<Text>(panel.gameObject)));
        var density = new FloatEvent();
        // A density entered on the panel's menu reaches the pump logic through this listener.
        density.AddListener(logic.ChangeFluidDensity);
        Set(panel, "_fluidDensityMenu", Value(0, density));
        panel.gameObject.SetActive(false);
        var gnvp = Make<ConditionsGNVP>(null, "_mm", logic);
        var stabilization = Make<StabilizationPressure>(null, "_trub", pipe, "_zatrub", ring, "_valve2", valve2, "_pumpsLogic", logic);
        var start = Make<ConditionsDrillingCheckList>(null);
        // These fields are public, so they are assigned directly instead of through Set.
        start._conditionsSetter = panel;
        start._conditionsGnvpSetter = gnvp;
        start._stabilization = stabilization;
        start._fluidDensity = 1200;
        start._pump1Speed = start._pump2Speed = 60;
        start._wellDepthIndirect = 3000.01f;
        start._wellDepthDirect = 3000.05f;
        start._conductorDepth = 500;
        start._maxDensity = 1500;
        start._plastPressure = 380;
        start._pressureStabilization = 40;

        var checkList = Make<DrillingCheckList>(null, "_conditions", panel, "_pumpLogic", logic, "_pump1", pump1, "_pump2", pump2,
            "_endButton", Make<Button>(null), "_drillingReport", Make<DrillingReport>(null), "_sealingReport", Make<SealingReport>(null));
        // The row is an inactive template. Report receives its object as _elementPrefab.
        var row = Make<ReportStep>(null);
        Set(row, "_titleText", Make<Text>(row.gameObject));
        Set(row, "_resultText", Make<Text>(row.gameObject));
        row.gameObject.SetActive(false);
        var exit = Make<Button>(null, "m_Interactable", false);
        var toDesktop = Make<ReportToDesktop>(null, "_buttonExit", exit);
        var fio = Make<InputField>(null);
        var header = Make<Text>(null);
        var report = Make<Report>(null, "_reportToDesktop", toDesktop, "_checkList", checkList,
            "totalPoints", header, "_elementPrefab", row.gameObject, "_conditions", panel, "_backGround", Obj(),
            "_inputFIO", Obj(), "_fio", fio, "_reporterToLms", Make<ReporterToLMS>(null));
        // The report's own transform is the parent for its elements, and the loop at the end of
        // Main prints that transform's children.
        Set(report, "_parentForElements", report.transform);
        report.gameObject.SetActive(false);
        // The checklist and the report refer to each other, so the report is attached only after
        // both exist.
        Set(checkList, "_report", report);
        // The logic refers to nearly every other part, so it is wired last. Well depth starts at
        // 3000 and weight on hook at 100.
        Set(logic, "_pump1", pump1, "_pump2", pump2, "_fluidIn", fluidIn, "_fluidOut", fluidOut, "_pTrub", pTrub, "_fluidLevel", level,
            "_annularPressure", annular, "_mechanicalSpeed", Value(), "_gasContent", Value(), "_torqueMoment", Value(), "_rotationSpeed", Value(),
            "_axialLoad", Value(), "_wellDepth", Value(3000), "_weightOnHook", Value(100), "_chiselLoad", Make<ChiselLoadMM>(null),
            "_conditionsGNVP", gnvp, "_pug", pug, "_preventerTrub", trub, "_preventerGluh", gluh, "_report", report, "_pipePressure", pipe,
            "_ringSpacePressure", ring, "_throttle", throttle, "_stabilization", stabilization, "_checkList", checkList, "_conditions", panel);

        Scene.SetActive(true);
        Player.Frame(0.02f);
        // The exam's start button.
        start.SetConditions();
        toDesktop.SetStartTime();
        // The speeds are read from the panel after SetConditions, which has that panel as its
        // _conditionsSetter. They are set before the pumps are switched on.
        pump1.ChangePumpSpeed(panel.Pump1Speed);
        pump2.ChangePumpSpeed(panel.Pump2Speed);
        on1.ChangeState();
        on2.ChangeState();
        // The pumps run for 60 simulated seconds before the readings are printed.
        Player.Run(60);
        Console.WriteLine($"После 60 с: расход на входе {fluidIn.ValueText}, на выходе {fluidOut.ValueText}, уровень {level.ValueText}, давление в трубах {pTrub.ValueText}");

        checkList.Final();
        // The name is typed into the input field and accepted there, as a user would do, before
        // the report is printed.
        fio.text = name;
        report.AcceptFIO();
        Console.WriteLine();
        Console.WriteLine(header.text);
        for (int i = 0; i < report.transform.childCount; i++) Console.Write(report.transform.GetChild(i).GetComponent<ReportStep>().SendResult());
        // Only the first word of the name is used, so "Surname Name" gives "Отчет Surname.pdf" on
        // the desktop.
        string pdf = Path.Combine(desktop, "Отчет " + name.Split(' ')[0] + ".pdf");
        Console.WriteLine();
        // The check only tests whether the file exists, so a file left from an earlier run with
        // the same surname also counts as written.
        Console.WriteLine((File.Exists(pdf) ? "PDF: " : "PDF не записан: ") + pdf);
    }
}
