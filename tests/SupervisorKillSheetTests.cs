/*
 * Tests the supervisor exam's kill sheet and crew briefing. DampingListStartConditions copies the
 * given values into the form. DampingListChecker scores typed answers into CheckList.DumpingList,
 * then either unlocks the supervisor buttons or writes the fail report. AcceptInstructions scores
 * the briefing into five CheckList fields. The constructor wires these parts together, and Submit
 * or Brief builds each case from right answers with at most the named input changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SupervisorKillSheetTests : SupervisorScene
{
    private readonly DampingListStartConditions _sheet;
    private readonly DampingListConditionSetter _form;
    private readonly DampingListChecker _checker;
    /// <summary>
    /// The button starts locked, so its becoming interactable shows that the checker called the
    /// enabler.
    /// </summary>
    private readonly Button _supervisorButton;

    /// <summary>Every checked field of the kill sheet with a right answer.</summary>
    private static readonly Dictionary<string, string> Answers = new[] { "_22", "_25", "_28", "_29", "_30", "_31", "_34", "_37", "_38", "_39",
        "_40", "_43", "_44", "_45", "_46", "_47", "_48", "_49", "_50", "_51", "_53", "_54", "_55" }.ToDictionary(f => f, f => "100")
        .Concat(new Dictionary<string, string> { ["_3"] = "1.23", ["_4"] = "57", ["_66"] = "13", ["_70"] = "31", ["_63"] = "1.25", ["_71"] = "0.123", ["_72"] = "2.5" })
        .ToDictionary(p => p.Key, p => p.Value);

    public SupervisorKillSheetTests()
    {
        _form = Add<DampingListConditionSetter>();
        _checker = Add<DampingListChecker>("_checkList", CheckList);
        _supervisorButton = Make<Button>();
        _supervisorButton.interactable = false;
        Set(_checker, "_buttonEnabler", Add<EnableButtonsForSuppervisor>("_buttons", new[] { _supervisorButton }));
        Set(CheckList, "_dampingListChecker", _checker);
        _sheet = Add<DampingListStartConditions>("_conditionSetter", _form, "_dampingListChecker", _checker, "_pumpsLogic", Logic,
            "_1", 1.5f, "_17", "ПГ-1", "_3", 1.23f, "_4", 57f, "_66", 12.7f, "_70", 30.2f, "_63", 1.25f, "_71", 0.123f, "_72", 2.5f);
        // Each field whose right answer is "100" gets 100 as its given value, so that typed answer
        // is exact. Other given values, such as 12.7 and 30.2, differ from their answers "13" and
        // "31" to exercise rounding.
        foreach (string field in Answers.Keys.Where(f => Answers[f] == "100")) Set(_sheet, field, 100f);
    }

    private void Submit(string field = null, string text = null)
    {
        Play();
        _sheet.SetStartConditions();
        // With no field named, no key matches and every answer is right. Otherwise only the named
        // field gets the given text, which may be empty or not a number.
        foreach (var answer in Answers) Get<InputField>(_checker, answer.Key).text = field == answer.Key ? text : answer.Value;
        _checker.CheckDampingList();
    }

    [Fact]
    public void S2_KillSheet_FormFilledRightAnswersScore22_5AndUnlockSupervisor()
    {
        Submit();
        Assert.Equal("1.5", Get<InputField>(_form, "_1").text);
        Assert.Equal("ПГ-1", Get<InputField>(_form, "_17").text);
        Assert.Equal("0", Get<InputField>(_form, "_58").text);

        // 22.5 is the full score; an empty Header means no fail report was written.
        Assert.Equal(22.5f, CheckList.DumpingList);
        Assert.True(_supervisorButton.interactable);
        Assert.Equal("", Header);
        Assert.All(Answers.Keys, f => Assert.False(Get<InputField>(_checker, f).interactable));

        // DisableDumpingList makes each field read-only, separately from the checker turning
        // interactable off.
        var disable = Add<DisableDumpingList>("_inputFields", Answers.Keys.Select(f => Get<InputField>(_checker, f)));
        disable.DisableInputs();
        Assert.All(Answers.Keys, f => Assert.True(Get<InputField>(_checker, f).readOnly));

        var density = Make<InputField>();
        density.text = "1250";
        CheckList.CheckLiquidDensity(density);
        Assert.Equal(1, CheckList.SetLiquidDensity);
    }

    [Theory]
    [InlineData("_22", "110", 22.5)]  // within 10
    [InlineData("_22", "111", 22)]
    [InlineData("_49", "70", 22.5)]   // within 30
    [InlineData("_30", "95.0", 22.5)] // within 5; a zero fraction is a whole number
    [InlineData("_30", "95.5", 22)]
    [InlineData("_66", "12.1", 22.5)] // both rounded up: 13
    [InlineData("_66", "12", 20.5)]
    [InlineData("_3", "1.239", 22.5)] // cut to two decimals
    [InlineData("_3", "1.22", 20.5)]
    [InlineData("_4", "57.8", 22.5)]  // whole part
    [InlineData("_71", "0.1235", 22.5)]
    [InlineData("_71", "0.125", 22)]
    [InlineData("_72", "abc", 22)]
    [InlineData("_4", "56.99", 20.5, true)]
    [InlineData("_63", "1.26", 20.5, true)]
    [InlineData("_63", "1,25", 22.5)] // a comma as the decimal point, as the form shows the given values
    [InlineData("_63", "", 20.5, true)]
    public void S2_KillSheetAnswer_ScoresByTolerance_WrongMaaspOrDensityFails(string field, string text, float points, bool fails = false)
    {
        // Against the full 22.5, a wrong _22, _30, _71 or _72 costs 0.5, and a wrong _66, _3, _4
        // or _63 costs 2. Only a wrong _4 or _63 also fails the exam: the supervisor button stays
        // locked and the fail header shows the points reached, such as 20.5.
        Submit(field, text);
        Assert.Equal(points, CheckList.DumpingList);
        Assert.Equal(!fails, _supervisorButton.interactable);
        Assert.Equal(fails ? $"Чек-лист супервайзера. ПРОВАЛ. Неверный расчет параметров листа глушения. Экзамен НЕ сдан.{Environment.NewLine}Получено {points} баллов из 88" : "", Header);
    }

    [Fact]
    public void S2_PageSelector_StepsThroughPagesWithinBounds()
    {
        var pages = Objects(3);
        pages.ForEach(p => p.transform.SetParent(Root.transform));
        Button next = Make<Button>(), previous = Make<Button>();
        var counter = Make<Text>();
        var selector = Add<PageSelector>("NextPageButton", next, "PreviousPageButton", previous, "pageCounter", counter, "Pages", pages);
        Play();
        // Each page shows as 1 or 0, followed by the counter text, then < and > for whichever
        // buttons are interactable. The counter is blank until the page first changes.
        string State() => string.Join("", pages.Select(p => p.activeSelf ? 1 : 0)) + counter.text + (previous.interactable ? "<" : "") + (next.interactable ? ">" : "");

        Assert.Equal("100>", State());
        next.onClick.Invoke();
        Assert.Equal("0102/3<>", State());
        // After the object is switched off and on, two presses of next end on page 3 with next
        // off.
        selector.gameObject.SetActive(false);
        selector.gameObject.SetActive(true);
        next.onClick.Invoke();
        next.onClick.Invoke();
        Assert.Equal("0013/3<", State());
        // Three presses back from page 3 stop at page 1, so the third press is ignored at the
        // bound.
        previous.onClick.Invoke();
        previous.onClick.Invoke();
        previous.onClick.Invoke();
        Assert.Equal("1001/3>", State());
        // Selecting page 2 directly is expected to leave previous on and next off.
        selector.SelectSecondPage();
        Assert.Equal("0102/3<", State());
        selector.SelectFirstPage();
        Assert.Equal("1001/3>", State());
    }

    /// <summary>The crew briefing's answers: the chosen control parameters (indices), density, speed, pump chosen, MAASP, speed step.</summary>
    private AcceptInstructions Brief(string controls, string density, string speed, bool pump, string maasp, string step = "5")
    {
        // Two pump objects and ten control parameters, all hidden below and shown only as each
        // case asks.
        var pumps = Objects(2);
        var parameters = Objects(10);
        var accept = Add<AcceptInstructions>("_dampingListChecker", _checker, "_checkList", CheckList, "_buttons", new[] { Make<Button>() }, "_pumps", pumps, "_controlParametres", parameters);
        Play();
        // In these cases, the briefing's density and MAASP answers are scored against the sheet
        // answers typed here.
        Get<InputField>(_checker, "_63").text = "1.25";
        Get<InputField>(_checker, "_4").text = "57";
        Get<GameObject>(accept, "_buttonAccepted").SetActive(false);
        parameters.ForEach(p => p.SetActive(false));
        pumps.ForEach(p => p.SetActive(false));
        pumps[0].SetActive(pump);
        // Each digit of controls is an index, so "019" shows parameters 0, 1 and 9.
        foreach (char index in controls) parameters[index - '0'].SetActive(true);
        foreach (var (name, text) in new[] { ("_density", density), ("_speed", speed), ("_maasp", maasp), ("_speedIncrease", step) })
        {
            // An answer counts as accepted only when its Accept object is shown. A null answer
            // still types 1250, so the third case tests answers that are typed but not accepted.
            Get<GameObject>(accept, name + "Accept").SetActive(text != null);
            Get<InputField>(accept, name + "Input").text = text ?? "1250";
        }
        return accept;
    }

    /// <summary>
    /// The order is density, pump 1, MAASP, pump 2 and control parameters.
    /// </summary>
    private float[] Briefing => new[] { CheckList.BrigadeInstructionDensity, CheckList.BrigadeInstructionPump1, CheckList.BrigadeInstructionMAASP, CheckList.BrigadeInstructionPump2, CheckList.BrigadeInstructionControl };

    [Fact]
    public void S3_Accept_ScoresBriefingLocksButtons_NothingAfterPumpStart()
    {
        var accept = Brief("019", "1250", "30", true, "57");
        // Pump 1's event marks the pump started, so after the toggle below a second Accept leaves
        // all five fields at zero.
        Pump1._myEvent.AddListener(() => accept.IsPumpStarted = true);
        accept.Accept();
        // Controls 0, 1 and 9 give 1.5, and a chosen pump with speed 30 gives 2.
        Assert.Equal(new[] { 1, 2, 1, 1, 1.5f }, Briefing);
        Assert.True(Get<GameObject>(accept, "_buttonAccepted").activeSelf);
        Assert.False(Get<List<Button>>(accept, "_buttons")[0].interactable);

        Toggle1.ChangeState();
        accept.Accept();
        Assert.Equal(new float[5], Briefing);
    }

    [Theory]
    [InlineData("09", "1250.005", "0", true, "57.5", new[] { 1, 1, 0, 1, 1f })]
    [InlineData("0193", "1251", "30", false, "57", new[] { 0, 1, 1, 1, 0f })]
    [InlineData("1", null, null, false, null, new[] { 0, 0, 0, 1, 0.5f })] // answers typed but not accepted
    public void S3_Accept_ScoresEachAnswerByItsRule(string controls, string density, string speed, bool pump, string maasp, float[] expected)
    {
        // Compared with the full case: controls 0 and 9 give 1, while adding index 3 gives 0.
        // Speed 0, or no pump chosen, gives pump 1 only 1. Density 1250.005 scores 1, but 1251
        // scores 0, and MAASP 57.5 scores 0.
        Brief(controls, density, speed, pump, maasp).Accept();
        Assert.Equal(expected, Briefing);
    }
}
