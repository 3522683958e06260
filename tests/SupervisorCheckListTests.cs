using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SupervisorCheckListTests : SupervisorScene
{
    /// <summary>Runs the kill until the pump fails at 300 strokes, then the trainee's reaction, one letter a step:
    /// P pump 1 off, C / O valve 2 closed / opened, T throttle closed, S pump 2 started (its start button reports the decision).</summary>
    private void React(string steps)
    {
        StartKill();
        while (!Logic.IsEmergencyStart) Player.Frame(0.1f);
        foreach (char step in steps)
        {
            if (step == 'P') Toggle1.ChangeState();
            if (step == 'T') Throttle1.SetValue(0);
            if (step == 'C' || step == 'O') { Valve2.ChangeState(); Player.Run(3.1f, 0.1f); }
            if (step == 'S' && !Pump2.IsOn) { Pump2.ChangePumpSpeed(60); Toggle2.ChangeState(); }
            if (step == 'S') CheckList.CheckMakeDecisionPumps();
        }
    }

    private void TypePressures(string pipe, string annulus)
    {
        Get<InputField>(CheckList, "_pipePressureInput").text = pipe ?? Get<TMP_Text>(PipeDial, "_tmp").text;
        Get<InputField>(CheckList, "_kpPressureInput").text = annulus ?? Get<TMP_Text>(AnnulusDial, "_tmp").text;
        CheckList.CheckInputPressures();
    }

    [Fact]
    public void S5_ReactionsAndKillReport_FinishReportsOutOf88()
    {
        React("PCTOS");
        Assert.Equal(new[] { 2, 2, 4 }, new[] { CheckList.DisablePumpReaction, CheckList.CloseValveReaction, CheckList.MakeDecisionReaction });

        CheckList.CheckChooseMethodReport();
        TypePressures(null, null);
        CheckList.CheckConclusion(1);
        CheckList.SendReport();

        // 1 manifold + 8 reaction + 1 method + 2 pressures + 5 conclusion + 20 weak formation + 15 bottom hole
        Assert.Equal("Чек-лист супервайзера." + Environment.NewLine + "Получено 52 баллов из 88", Header);
        Assert.Equal(23, ReportRows);
        Assert.True(PauseApplication.IsApplicationPause);
        Assert.True(Get<GameObject>(Report, "_inputFIO").activeSelf);
        Assert.Equal("", Errors.ToString());
    }

    [Theory]
    [InlineData("PCOCTS", 2, 2, 0)] // valve reopened before the throttle was closed, never after
    [InlineData("PCTSOS", 2, 2, 0)] // pump started before the valve was reopened: the window closes
    [InlineData("SPCTO", 0, 2, 0)] // pump 2 started at once: no pump reaction, the window stays open
    public void S5_ReactionsOutOfOrder_ScoreNoDecision(string steps, int pumps, int valve, int decision)
    {
        React(steps);
        Assert.Equal(new[] { pumps, valve, decision }, new[] { CheckList.DisablePumpReaction, CheckList.CloseValveReaction, CheckList.MakeDecisionReaction });
    }

    [Fact]
    public void S5_ConclusionAndPressures_ScoreOnlyAfterFillAsDocumented()
    {
        StartKill();
        TypePressures(null, null);
        CheckList.CheckConclusion(1);
        Assert.Equal(new[] { 0, 0 }, new[] { CheckList.InputPressures, CheckList.Conclusion });

        Player.Run(110, 0.1f);
        Assert.True(Logic.IsFullNewLiquid);
        TypePressures(null, null);
        Assert.Equal(2, CheckList.InputPressures);
        TypePressures("12.5", null);
        Assert.Equal(0, CheckList.InputPressures);
        TypePressures(null, "999");
        Assert.Equal(0, CheckList.InputPressures);
        CheckList.CheckConclusion(1);
        CheckList.CheckConclusion(4); // no such choice: kept
        Assert.Equal(5, CheckList.Conclusion);
        CheckList.CheckConclusion(2);
        Assert.Equal(0, CheckList.Conclusion);

        while (Logic.SecondGasVolume < 200) Player.Frame(0.1f); // the failed pump lets the second gas in
        CheckList.CheckConclusion(2);
        Assert.Equal(5, CheckList.Conclusion);
        CheckList.CheckConclusion(1);
        Assert.Equal(0, CheckList.Conclusion);
        CheckList.CheckConclusion(2);
        CheckList.CheckConclusion(3);
        Assert.Equal(0, CheckList.Conclusion);
    }

    [Fact]
    public void S5_FinishUnder20Strokes_ControlPointsOneAStroke()
    {
        StartKill();
        Player.Run(4, 0.1f); // 7 strokes, the bottom hole pressure out of range at strokes 4 to 7
        CheckList.Finish();
        // 1 manifold + 20 weak formation + 16 bottom hole: one control point a stroke
        Assert.Equal("Чек-лист супервайзера." + Environment.NewLine + "Получено 37 баллов из 88", Header);
    }

    [Theory]
    [InlineData("Proval", "Чек-лист супервайзера. ПРОВАЛ. Отказ. Экзамен НЕ сдан.\nПолучено 0 баллов из 88")]
    [InlineData("ProvalDumpingList", "Чек-лист супервайзера. ПРОВАЛ. Неверный расчет параметров листа глушения. Экзамен НЕ сдан.\nПолучено 0 баллов из 88")]
    [InlineData("Finish", "Чек-лист супервайзера.\nПолучено 41 баллов из 88")]
    public void S5_FirstReportOnly_LaterEndsChangeNothing(string first, string header)
    {
        Play();
        Action proval = () => CheckList.Proval("Отказ."), dumping = CheckList.ProvalDumpingList, finish = CheckList.Finish;
        (first == "Proval" ? proval : first == "Finish" ? finish : dumping)();
        proval(); dumping(); finish();

        Assert.Equal(header.Replace("\n", Environment.NewLine), Header);
        Assert.Equal(23, ReportRows);
    }
}
