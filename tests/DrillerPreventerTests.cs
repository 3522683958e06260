/*
 * Tests the driller's pressure equipment and preventer checks in a running scene. It covers
 * preventers and valves that finish moving only after a travel time, gauges that dip and recover
 * on timers, a battery whose motor refills it, a rotary dial with its range waiter, exam locks on
 * preventer buttons, and checkers that pass or fail on pump state. Each test builds its objects
 * with the scene helpers and calls Play. It then advances time with Player.Run or RunUntil before
 * asserting, so every expected value is tied to elapsed seconds.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DrillerPreventerTests : DrillerScene
{
    [Fact]
    public void D6_PreventerAndValve_FlipAfterTravelUnlessManifoldPressureLow()
    {
        // Gauge(100) is the manifold pressure that both the preventer and the valve are built
        // against.
        var manifold = Gauge(100);
        var preventer = Preventer(true, null, manifold);
        var mnemo = Valve(false);
        var valve = Preventer(false, mnemo, manifold);
        int accepted = 0;
        preventer.PressureEvent.AddListener(() => accepted++);
        Play();

        // The valve opens between 2.9 and 3.1 s after its call. The preventer is still open at 3.1
        // s and closed by 10.1 s, so its travel is the longer one.
        preventer.ChangeState();
        valve.ChangeState();
        Player.Run(2.9f);
        Assert.False(valve.IsOpen);
        Player.Run(0.2f);
        Assert.True(valve.IsOpen);
        // The ValveState handed to the second preventer opens together with it.
        Assert.True(mnemo.IsOpen);
        Assert.True(preventer.IsOpen);
        Player.Run(7f);
        Assert.False(preventer.IsOpen);

        // With manifold pressure at zero the request is refused: after 11 s, longer than the first
        // travel, the preventer is still closed. PressureEvent has fired only once, for the first
        // request.
        manifold.SetValue(0);
        preventer.ChangeState();
        Player.Run(11f);
        Assert.False(preventer.IsOpen);
        Assert.Equal(1, accepted);
    }

    [Fact]
    public void D6_CloseWithPumpRunning_EndsExamWithReport()
    {
        var logic = Logic();
        var (pumps, switches) = Pumps(logic);
        var panel = Panel();
        var list = CheckList(panel, logic);
        var report = Report(list, panel, out Text header, out _);
        var checker = Make<PreventerChecker>(null, "_pump1", pumps[0], "_pump2", pumps[1], "_report", report, "_checkList", list);
        int closed = 0;
        checker._successEvent.AddListener(() => closed++);
        Play();

        // With no pump switched on the check passes: the success event fires and the report stays
        // hidden.
        checker.Check();
        Assert.Equal(1, closed);
        Assert.False(report.gameObject.activeSelf);

        // After switches[1] changes state the same check fails with no second success, and the
        // report is shown. Its header must match exactly, including the Environment.NewLine before
        // the score line of 0 out of 67.5.
        switches[1].ChangeState();
        checker.Check();
        Assert.Equal(1, closed);
        Assert.True(report.gameObject.activeSelf);
        Assert.Equal("Чек-лист бурильщика. ПРОВАЛ. Попытка закрытия превентора с включенным насосом Экзамен НЕ сдан."
            + Environment.NewLine + "Получено 0 баллов из 67.5", header.text);
    }

    [Fact]
    public void D6_Battery_DropsOnOperationAndMotorRefillsIt()
    {
        var gauge = Gauge(20);
        var motor = Make<AudioSource>();
        var battery = Make<PressureBattery>(null, "_controller", gauge, "_audioMotor", motor);
        Play();

        // One operation takes 1 off the gauge at once (20 to 19). The motor then starts within 2
        // s, and the value keeps falling below 18 while it runs.
        battery.DecreaseValue(true);
        Assert.Equal(19, gauge.currentValue);
        Assert.True(RunUntil(() => motor.isPlaying, 2));
        float low = gauge.currentValue;
        Assert.True(low < 18);
        // A second operation while the motor runs leaves the value unchanged. Once the motor
        // stops, within 3 s, the gauge is back at its full 20.
        battery.DecreaseValue(true);
        Assert.Equal(low, gauge.currentValue);
        Assert.True(RunUntil(() => !motor.isPlaying, 3));
        Assert.Equal(20, gauge.currentValue);
    }

    [Fact]
    public void D6_RadialController_SetValueTurningAndWaitValue()
    {
        var dial = Gauge(50, 100);
        var battery = Gauge(0, 100);
        // A gauge flagged _isBattery keeps a value above its maximum: 115 stays 115 on a 0 to 100
        // scale.
        Set(battery, "_isBattery", true);
        var wait = Make<WaitValueRadial>(null, "_minValue", 30f, "_maxValue", 60f, "_controller", dial);
        var trigger = wait.GetComponent<Scenario_Trigger>();
        Play();

        battery.SetValue(115);
        Assert.Equal(115, battery.currentValue);
        // The waiter turns its trigger on for 50, which is inside 30 to 60, and off again for 80.
        wait.Check();
        Assert.True(trigger.on);
        dial.SetValue(80);
        Assert.Equal(80, dial.currentValue);
        wait.Check();
        Assert.False(trigger.on);

        // Rotate(false) raises the value and Rotate(true) lowers it. In 0.2 s it rises by about 13
        // to 16 at time scale 2 and falls by about 13 to 15 at time scale 0. A further second of
        // raising stops at the 100 maximum.
        Time.timeScale = 2;
        dial.Rotate(false);
        Player.Run(0.2f);
        Assert.InRange(dial.currentValue, 93, 96);
        Player.Run(1f);
        Assert.Equal(100, dial.currentValue);
        Time.timeScale = 0; // paused: the angle stays a number, turning in real time
        dial.Rotate(true);
        Player.Run(0.2f);
        Assert.InRange(dial.currentValue, 85, 87);

        var percent = Make<Text>();
        // With a -135° to 135° travel, a value of 50 sits at angle 0, so a text built from the
        // angle would read 0 rather than 50.
        var centred = Make<RadialController>(null, "_controllerTransform", Obj("Centred").transform, "_minAngle", -135f, "_maxAngle", 135f, "maxValue", 100f, "_text", percent);
        Player.Frame(0.02f);
        centred.SetValue(50);
        Assert.Equal("50", percent.text); // share of the travel, not of the angle
    }

    [Theory]
    [InlineData(true, 5, 0)]
    [InlineData(false, 105, 102)]
    public void D6_ManifoldGauge_DipsAndReturnsToReference(bool isPreventer, float reference, float bottom)
    {
        var gauge = Gauge(reference);
        var manifold = Make<PressureManifold>(null, "_controller", gauge);
        Play();

        // The preventer case dips from 5 to 0 and the other from 105 to 102. Both reach the bottom
        // by 2.1 s and are back at the reference by 12.1 s.
        manifold.DecreaseValue(isPreventer);
        Player.Run(2.1f);
        Assert.Equal(bottom, gauge.currentValue);
        Player.Run(10f);
        Assert.Equal(reference, gauge.currentValue);
    }

    [Fact]
    public void D6_PvoGauge_NewDipRestartsFromReference()
    {
        var gauge = Gauge(21);
        var pvo = Make<PressurePVO>(null, "_controller", gauge);
        Play();

        // The second dip starts 1 s into the first and restarts from 21. So 6.1 s after it the
        // gauge reads 15, not 21 minus 12, and it is back at 21 by 11.4 s.
        pvo.DecreaseValue(6);
        Player.Run(1f);
        pvo.DecreaseValue(6);
        Player.Run(5.1f);
        Assert.Equal(15, gauge.currentValue);
        Player.Run(5.3f);
        Assert.Equal(21, gauge.currentValue);
    }

    [Fact]
    public void D6_AirClassLocksPreventersOnlyInExamBeforeDrilling()
    {
        Button on = Make<Button>(), off = Make<Button>();
        var preventer = Make<PreventerState>(null, "_lampOpen", Obj(), "_lampClose", Obj(), "_buttonOn", on, "_buttonOff", off,
            "_isOpen", true, "_triggerOn", Trigger(), "_triggerOff", Trigger());
        var air = Make<AirClass>(null, "_preventers", new[] { preventer });
        Play();

        // Outside exam mode DisablePreventers leaves the close button usable. In exam mode it
        // locks it, and EnablePreventers then unlocks only close, the open preventer's next move,
        // not open.
        air.DisablePreventers();
        Assert.True(off.interactable);
        air.SetExamMode(true);
        air.DisablePreventers();
        Assert.False(off.interactable);
        air.EnablePreventers();
        Assert.True(off.interactable);
        Assert.False(on.interactable);
        // While the preventer moves after ChangeState, EnablePreventers leaves the close button
        // locked. After 10.1 s with drilling started, DisablePreventers leaves the open button
        // usable.
        preventer.ChangeState();
        air.EnablePreventers();
        Assert.False(off.interactable);
        Player.Run(10.1f);
        air.IsDrillingStart = true;
        air.DisablePreventers();
        Assert.True(on.interactable);
    }

    [Theory]
    [InlineData(false, true, true)]
    [InlineData(true, true, false)]
    [InlineData(true, false, true)]
    public void D6_Valve2Checker_FailsOnlySupervisorWithPumpOn(bool supervisor, bool pumpOn, bool success)
    {
        var logic = Logic();
        var (pumps, switches) = Pumps(logic);
        var checker = Make<Valve2Checker>(null, "_pump1", pumps[0], "_pump2", pumps[1]);
        int good = 0, bad = 0;
        checker._successfulEvent.AddListener(() => good++);
        checker._unsuccessfulEvent.AddListener(() => bad++);
        Play();

        // The pump is switched on through switches[0]. Of the three cases, only the supervisor
        // with a running pump gets the unsuccessful event; the other two get the successful one.
        if (pumpOn) switches[0].ChangeState();
        checker.IsSupervisor = supervisor;
        checker.Check();
        Assert.Equal(success ? 1 : 0, good);
        Assert.Equal(success ? 0 : 1, bad);
    }
}
