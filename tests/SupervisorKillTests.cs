using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class SupervisorKillTests : SupervisorScene
{
    [Fact]
    public void S4_KillWell_PumpsChartsFillsAnnulusAndStartsEmergencyAt300()
    {
        StartKill();
        Assert.False(DensityButton.interactable);
        float pipe = PipeSensor.CurrentValue, annulus = AnnulusSensor.CurrentValue, level = Volume.Value;

        Player.Run(50, 0.1f);
        Assert.InRange(int.Parse(Strokes.text), 98, 100);
        Assert.InRange(PipeSensor.CurrentValue - pipe, 200, 260);
        Assert.InRange(AnnulusSensor.CurrentValue - annulus, 30, 50);
        Assert.InRange(Volume.Value - level, 8, 9);
        Assert.All(Charts, chart => Assert.InRange(chart.series[0].data.Last().data[0], 98, 100));
        Assert.Equal(100, Charts[1].series[0].dataCount); // the level changed at every stroke
        Assert.False(Logic.IsFullNewLiquid);

        Player.Run(60, 0.1f);
        Assert.True(Logic.IsFullNewLiquid);
        Assert.False(Logic.IsEmergencyStart);
        Player.Run(41, 0.1f);
        Assert.True(Logic.IsEmergencyStart);
        Assert.True(Pump1.IsPumpDefective);
        Assert.False(Pump1.IsOn);

        Logic.Final();
        Assert.StartsWith("Чек-лист супервайзера." + Environment.NewLine + "Получено ", Header);
        Assert.EndsWith(" баллов из 88", Header);
        Assert.Equal(23, ReportRows);
        Assert.Equal("", Errors.ToString());
    }

    [Fact]
    public void S4_GasWashedOut_PipeRegainsGasDropAndLevelFollowsPumping()
    {
        StartKill(9); // an emergency that changes nothing
        Player.Run(290, 0.1f); // gas out at 583 strokes
        float pipe = PipeSensor.CurrentValue, level = Volume.Value;
        Player.Run(10, 0.1f);
        Assert.Equal(25, PipeSensor.CurrentValue - pipe, 0.5); // the gas term, -25 then, back to 0 in 7 s
        Assert.Equal(0.36, Volume.Value - level, 0.02);       // level term C stops at -3.5 x 2.7; E still grows
    }

    [Theory]
    [InlineData(100, 0, false, "Гидроразрыв слабого пласта.")]
    [InlineData(5000, 20, false, "Критическое давление в кольцевом пространстве.")]
    [InlineData(5000, 0, false, null)] // no critical pressure given: the annulus is not checked
    [InlineData(5000, 0, true, "Скважина не заполнена УТБР полностью.")]
    public void S4_Failures_EndExamWithProvalReport(float fracture, float critical, bool final, string message)
    {
        Record._hydroFracturingPressure = fracture;
        StartExam();
        Logic.SetCriticalPressure(critical);
        Logic.CheckRingSpacePressure();
        if (final) Logic.Final();
        Player.Frame(0.1f);

        Assert.Equal(message == null ? "" : "Чек-лист супервайзера. ПРОВАЛ. " + message + " Экзамен НЕ сдан." + Environment.NewLine + "Получено 0 баллов из 88", Header);
    }

    /// <summary>Pressure changes over the 10 s after the emergency starts, then over 10 s after valve 2 closes (SealWell).
    /// Pumping alone moves them by about -1 (pipe) and -1.8 (annulus) in 10 s.</summary>
    [Theory]
    [InlineData(0, -246.9, -25, 0)]      // the pump fails: its pressure ramps to zero
    [InlineData(1, 192.5, -1.8, -1)]     // bit pressure rises by 150 x (120/125)^2 x 1.4, the kill fluid filling the pipe
    [InlineData(2, -194.6, -1.8, -1)]    // and falls
    [InlineData(3, 4, 3.2, -7.6)]        // choke plugging: both rise 0.5 a second until valve 2 closes
    [InlineData(4, -6, -6.8, 5.5)]       // choke washout: both fall
    public void S4_Emergency_ChangesPressuresByKind(int emergency, double pipe, double annulus, double sealedPipe)
    {
        StartKill(emergency);
        while (!Logic.IsEmergencyStart) Player.Frame(0.1f);
        float pipe0 = PipeSensor.CurrentValue, annulus0 = AnnulusSensor.CurrentValue;
        Player.Run(10, 0.1f);
        Assert.Equal(pipe, PipeSensor.CurrentValue - pipe0, 0.2);
        Assert.Equal(annulus, AnnulusSensor.CurrentValue - annulus0, 0.2);

        Valve2.ChangeState();
        Player.Run(3.1f, 0.1f);
        pipe0 = PipeSensor.CurrentValue;
        Player.Run(10, 0.1f);
        Assert.Equal(sealedPipe, PipeSensor.CurrentValue - pipe0, 0.2);
    }
}
