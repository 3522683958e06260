/*
 * Runs the full rig's pumps, rotor and preventers through play time and checks flows, pipe
 * pressure, kick signs, stabilization and the failure reports. PumpsOn sets both pump speeds
 * before flipping each pump's first toggle. Every test builds the rig, calls Play and applies the
 * start conditions before it starts the pumps. The Wait components switch scenario triggers as the
 * logic reaches each state, and the test reads those triggers one frame after the state appears.
 */
using UnityEngine;
using Xunit;

public class DrillerCirculationTests : DrillerRig
{
    /// <summary>
    /// ChangeState flips the toggles, so a second call would switch the pumps off again.
    /// </summary>
    private void PumpsOn(float speed = 60)
    {
        Pump1.ChangePumpSpeed(speed);
        Pump2.ChangePumpSpeed(speed);
        Toggles1[0].ChangeState();
        Toggles2[0].ChangeState();
    }

    [Fact]
    public void D4_CirculateDrillAndShutIn_ShowsFlowsKickSignsAndStabilizes()
    {
        BuildRig();
        Scenario_Trigger direct = Make<Scenario_Trigger>("direct"), indirect = Make<Scenario_Trigger>("indirect");
        Scenario_Trigger flowing = Make<Scenario_Trigger>("flowing"), still = Make<Scenario_Trigger>("still"), stable = Make<Scenario_Trigger>("stable");
        // Setting each flag arms its Wait component, so it starts watching for its state.
        Make<WaitSigns>(null, "_directSignTrigger", direct, "_indirectSignTrigger", indirect, "_pumpsLogic", Logic).IsCheck = true;
        Make<WaitFluidSpeed>(null, "_trigger", flowing, "_triggerZero", still, "_fluidSpeedOut", FluidOut).Check = true;
        Make<WaitStabilization>(null, "_trigger", stable, "_stabilization", Stabilization).IsCheck = true;
        Play();
        Start.SetConditions();

        Liner1.SetPumpBushing(3);
        PumpsOn();
        // Bushing 3 on pump 1 and 60 strokes on both pumps give an inflow of 37.14.
        Assert.Equal("37.14", FluidIn.ValueText);
        // While the manifold fills, the level drops and neither outflow nor pipe pressure has
        // risen yet.
        Assert.True(RunUntil(() => Level.Value < -0.7f, 30));
        Assert.True(still.on && !Logic.IsManifoldFull);
        Assert.Equal(0f, FluidOut.Value + PipeSensor.CurrentValue);
        Assert.True(RunUntil(() => Logic.IsManifoldFull, 30));
        // Once the manifold is full, the level settles at -1.5, outflow equals inflow, and the
        // pipe pressure is 124.42.
        Assert.Equal(-1.5f, Level.Value);
        Assert.Equal("37.14", FluidOut.ValueText);
        Assert.Equal("124.42", PTrub.ValueText);

        Rotor.SpeedChanged(120);
        Rotor.ToggleStateChanged(true);
        Axial.OnValueChanged(20);
        Logic.AxialLoadChanged(20);
        // Rotor 120 and load 20 add 100 to the pipe pressure: 124.42 becomes 224.42.
        Assert.Equal("224.42", PTrub.ValueText);
        Assert.True(RunUntil(() => Logic.IsIndirectSignDetected, 30));
        Assert.False(Logic.IsDirectSignDetected);
        // One more frame lets the Wait components switch their triggers.
        Player.Frame(0.1f);
        Assert.True(indirect.on && flowing.on && !direct.on);
        Assert.True(RunUntil(() => Logic.IsDirectSignDetected, 60));
        Player.Frame(0.1f);
        Assert.True(direct.on);
        Assert.True(Depth.Value >= 3000.05f);
        // The direct sign adds 0.5 to the outflow and 3 to the pipe pressure.
        Assert.Equal("37.64", FluidOut.ValueText);
        Assert.Equal("227.42", PTrub.ValueText);

        Trub.ChangeState();
        Assert.True(RunUntil(() => Stabilization.IsStabilizationStart, 11));
        Player.Frame(0.1f);
        Assert.Equal(0f, FluidOut.Value);
        Assert.True(still.on && !stable.on);
        // With the pipe preventer shut, pipe pressure is near 20 after 240 s and ends at 40 once
        // stabilization is complete.
        Player.Run(240, 0.5f);
        Assert.InRange(PipeSensor.CurrentValue, 19.5f, 20.5f);
        Assert.True(RunUntil(() => Stabilization.IsStabilizationComplete, 250, 0.5f));
        Player.Frame(0.1f);
        Assert.True(stable.on);
        Assert.Equal(40f, PipeSensor.CurrentValue);
        Assert.Equal("40.00", PTrub.ValueText);
        Assert.InRange(Annular.Value, 19.9f, 20.1f);
    }

    [Theory]
    [InlineData(CloseParameter.Мягкий, 50, true)]
    [InlineData(CloseParameter.Мягкий, 0, false)]
    [InlineData(CloseParameter.Жесткий, 50, false)]
    public void D4_PumpingAgainstClosedPreventer_EndsWithFracReportUnlessSealed(CloseParameter close, float throttle, bool frac)
    {
        BuildRig(trubOpen: false);
        Start._closeParameter = close;
        Play();
        Start.SetConditions();
        Throttle.SetValue(throttle);

        PumpsOn();
        Assert.True(RunUntil(() => Logic.IsManifoldFull, 60));
        // A non-empty header means a report has ended the exam. Only a soft close with the
        // throttle at 50 leads to fracture; a shut throttle or a hard close seals the well.
        Assert.Equal(frac, RunUntil(() => Header.text != "", 20));
        Assert.Equal(!frac, Logic.IsWellSealed);
        if (!frac) return;
        Assert.StartsWith("Чек-лист бурильщика. ПРОВАЛ. Гидроразрыв пласта. Экзамен НЕ сдан.", Header.text);
        Assert.EndsWith("из 68.5", Header.text);
        float pipe = PipeSensor.CurrentValue;
        // After fracture, the pipe pressure stays fixed.
        Player.Run(2, 0.1f);
        Assert.Equal(pipe, PipeSensor.CurrentValue);
    }

    [Fact]
    public void D4_InflowLeftUnsealed_EndsWithCriticalVolumeReport()
    {
        BuildRig();
        // Both sign depths are at 3000, so the signs come soon after drilling starts.
        Start._wellDepthIndirect = Start._wellDepthDirect = 3000;
        Start._deltaFluidSpeedDirect = 1;
        Play();
        Start.SetConditions();
        PumpsOn();
        Rotor.SpeedChanged(60);
        Rotor.ToggleStateChanged(true);
        Axial.OnValueChanged(10);
        Assert.True(RunUntil(() => Logic.IsDirectSignDetected, 60));
        float level = Level.Value;
        // No report within 280 s even though the level rises by more than 0.2; the critical-volume
        // report follows within 30 s more.
        Assert.False(RunUntil(() => Header.text != "", 280, 0.5f));
        Assert.True(Level.Value > level + 0.2f);
        Assert.True(RunUntil(() => Header.text != "", 30, 0.5f));
        Assert.StartsWith("Чек-лист бурильщика. ПРОВАЛ. Получен критический объем притока.", Header.text);
    }

    [Fact]
    public void D4_PumpSwitchedOff_FlowAndPressureRampDownToTheOtherPump()
    {
        BuildRig();
        Play();
        Start.SetConditions();
        PumpsOn();
        Assert.True(RunUntil(() => Logic.IsManifoldFull, 60));

        Toggles1[0].ChangeState();
        Player.Run(5, 0.1f);
        // Five seconds after pump 1 stops, outflow is near 26.19, while inflow drops at once to
        // pump 2's 17.46. After 13.4 s in total, outflow reaches 17.46.
        Assert.Equal(26.19f, FluidOut.Value, 1);
        Assert.Equal("17.46", FluidIn.ValueText);
        Player.Run(8.4f, 0.1f);
        Assert.Equal("17.46", FluidOut.ValueText);
        Assert.Equal("66.36", PTrub.ValueText);
    }

    [Fact]
    public void D4_PumpsSwitchedOffAndOnWhileOneRampsDown_PipePressureNeverJumpsUp()
    {
        BuildRig();
        Play();
        Start.SetConditions();
        PumpsOn();
        Assert.True(RunUntil(() => Logic.IsManifoldFull, 60));
        Pump1.ChangePumpSpeed(10);
        float last = PipeSensor.CurrentValue;
        // Steps 0.1 s frames and asserts that pipe pressure never rises above the previous frame's
        // value.
        void Falls(float seconds)
        {
            for (float t = 0; t < seconds; t += 0.1f)
            {
                Player.Frame(0.1f);
                Assert.True(PipeSensor.CurrentValue <= last, $"{PipeSensor.CurrentValue} after {last}");
                last = PipeSensor.CurrentValue;
            }
        }

        Toggles2[0].ChangeState(); // pump 2 off: its 66.36 ramps down over 66.36 / 5 s
        Falls(2);
        Toggles1[0].ChangeState(); // pump 1 off while pump 2 ramps down
        Falls(2);
        Pump1.ChangePumpSpeed(0);
        Toggles1[0].ChangeState(); // pump 1 on again at 0 strokes, adding no pressure
        Falls(2);
        Toggles1[0].ChangeState();
        Falls(12);
        Assert.Equal(0, last);

        Toggles2[0].ChangeState(); // pump 2 alone, on and off again: the ramp starts over
        Player.Frame(0.1f);
        Toggles2[0].ChangeState();
        Player.Frame(0.1f);
        // The ramp restarts from 66.36. One 0.1 s frame at 5 per second takes off 0.5, giving
        // 65.86.
        Assert.InRange(PipeSensor.CurrentValue, 65.8f, 65.9f);
    }
}
