/*
 * Tests the rotor, the winch drive and the feed lever on top of the driller rig. BuildWinch adds a
 * three-position lever, a winch with a 30 maximum and a WinchDriveMM driven by the drive toggle,
 * with the chisel-load toggle watching the same drive toggle. RotorStart adds a RotorChecker whose
 * success switches the rotor toggle. The tests then advance time and read winch height, axial load
 * and hook weight.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DrillerRotorWinchTests : DrillerRig
{
    private ToggleController _lever;
    private Winch _winch;
    private ToggleState _driveToggle, _chiselToggle;
    private GameObject _bigLoad, _lamp;
    private Button _down, _up;
    private Scenario_Trigger _leverTrigger;

    private void BuildWinch(int position, float height, float load = 0)
    {
        BuildRig();
        // Axial and Hook are replaced after BuildRig, so the drive and waiters built here use
        // these new values, while Logic keeps the ones BuildRig gave it.
        Axial = Value("load", load);
        Hook = Value("hookWeight", 100);
        _down = Make<Button>("down"); _down.gameObject.AddComponent<NewButtonUI>();
        _up = Make<Button>("up"); _up.gameObject.AddComponent<NewButtonUI>();
        _leverTrigger = Make<Scenario_Trigger>();
        // Lever positions run from 0 to 2, with 1 as the needed one; reaching it sets _trigger on.
        _lever = Make<ToggleController>(null, "_panelScaler", Idle<PanelScaler>(), "_currentPosition", position, "_neededPosition", 1,
            "_yPositions", new[] { Obj("p0").transform, Obj("p1").transform, Obj("p2").transform }, "_helperDown", _down, "_helperUp", _up, "_trigger", _leverTrigger);
        _winch = Make<Winch>(null, "_winchText", Make<Text>("height"), "_maxHigh", 30f, "_currentHigh", height, "_wellDepth", Depth,
            "_lamp", _lamp = Obj("lamp"), "_bigHigh", Obj("bigHigh"));
        _driveToggle = Toggle("drive");
        _chiselToggle = Toggle("chisel");
        _bigLoad = Obj("bigLoad");
        var drive = Make<WinchDriveMM>(null, "_toggleController", _lever, "_winch", _winch, "_axialLoad", Axial, "_weightOnHook", Hook,
            "_bigAxialLoad", _bigLoad, "_logic", Logic, "_chiselLoad", _chiselToggle, "_checkList", CheckList);
        // Each toggle reports to its own component, and Chisel also watches the drive toggle,
        // which is how the two switch each other off.
        _driveToggle.ChangedEvent.AddListener(drive.StateChanged);
        _chiselToggle.ChangedEvent.AddListener(Chisel.StateChanged);
        Set(Chisel, "_winchDrive", _driveToggle);
    }

    private (RotorChecker, GameObject, GameObject) RotorStart()
    {
        GameObject errorPug = Obj("errorPug"), errorPump = Obj("errorPump");
        errorPug.SetActive(false); errorPump.SetActive(false);
        var checker = Make<RotorChecker>(null, "_errorPug", errorPug, "_errorPump", errorPump, "_pump1", Pump1, "_pump2", Pump2,
            "_pug", Pug, "_preventerTrub", Trub, "_preventerGluh", Gluh, "_checkList", CheckList);
        var rotorToggle = Toggle("rotor");
        rotorToggle.ChangedEvent.AddListener(Rotor.ToggleStateChanged);
        // A passing rotor check switches the rotor toggle, which starts Rotor through
        // ToggleStateChanged.
        checker._successEvent.AddListener(rotorToggle.ChangeState);
        return (checker, errorPug, errorPump);
    }

    [Fact]
    public void D5_RotorAndWinchDrive_ShowSpeedLowerWinchAndBuildLoadToCap()
    {
        BuildWinch(0, 4);
        var (checker, _, errorPump) = RotorStart();
        var winchTrigger = Make<Scenario_Trigger>("winchLamp");
        var winchWaiter = Make<WinchWaiter>(null, "_trigger", winchTrigger, "_lamp", _lamp);
        var loadTrigger = Make<Scenario_Trigger>("load");
        var loadWaiter = Make<WinchDriveWaiter>(null, "_minValue", 20f, "_maxValue", 25f, "_trigger", loadTrigger, "_axialLoad", Axial);
        Play();

        // A speed set while the rotor is off is not shown. Once a pump runs and the check passes,
        // the stored 60.4 appears as 60.
        Rotor.SpeedChanged(60.4f);
        Assert.Equal(0f, Rotation.Value);
        checker.CheckBeforeStart();
        Assert.True(errorPump.activeSelf);
        // Without a running pump the check fails, shows the pump error and scores RotorStep3 -1.
        Assert.Equal(-1, CheckList.RotorStep3);
        Assert.False(Rotor.IsOn);
        Toggles1[0].ChangeState();
        checker.CheckBeforeStart();
        Assert.True(Rotor.IsOn);
        Assert.Equal(60f, Rotation.Value);
        Rotor.SpeedChanged(80);
        Assert.Equal(80f, Rotation.Value);

        // From height 4 the winch reads 3.5 after 1.05 s with its lamp on, and 2.25 after 3.65 s
        // with the lamp off.
        _driveToggle.ChangeState();
        Player.Run(1.05f);
        Assert.Equal(3.5f, _winch.CurrentHigh);
        Assert.True(_winch.IsLampOn);
        winchWaiter.Check();
        Assert.True(winchTrigger.on);
        Player.Run(2.6f);
        Assert.Equal(2.25f, _winch.CurrentHigh);
        Assert.False(_winch.IsLampOn);

        // At the bottom the drive builds axial load: 0.5 after 1.05 s, then up to the 25 cap
        // within 60 s. At the cap the big-load object shows, AxialLoadStep3 is -1, and the hook
        // weight is 100 minus 25.
        Assert.True(RunUntil(() => _winch.CurrentHigh <= 0, 8));
        Player.Run(1.05f);
        Assert.Equal(0.5f, Axial.Value);
        loadWaiter.Check();
        Assert.False(loadTrigger.on);
        Assert.True(RunUntil(() => Axial.Value >= 25, 60));
        Assert.True(_bigLoad.activeSelf);
        Assert.Equal(-1, CheckList.AxialLoadStep3);
        Assert.Equal(75f, Hook.Value);
        // The waiter's 20 to 25 range includes 25, and another second leaves the load at the cap.
        loadWaiter.Check();
        Assert.True(loadTrigger.on);
        Player.Run(1);
        Assert.Equal(25f, Axial.Value);
    }

    [Theory]
    [InlineData(0, true)]
    [InlineData(1, true)]
    [InlineData(2, false)]
    public void D5_ClosedPreventer_RefusesRotorAndWinchDrive(int closed, bool winchRefused)
    {
        BuildWinch(0, 4);
        var (checker, errorPug, _) = RotorStart();
        var preventers = new[] { Pug, Trub, Gluh };
        // Only the preventer at index closed is shut. The rotor is refused with the pug error, and
        // that preventer's PVO score is set to -1.
        Set(preventers[closed], "_isOpen", false);
        var winchError = Obj("winchError"); winchError.SetActive(false);
        var driveChecker = Make<WinchDriveChecker>(null, "_pug", Pug, "_preventerTrub", Trub, "_preventerGluh", Gluh, "_checkList", CheckList,
            "_errorPug", winchError, "_helper1", _down.GetComponent<NewButtonUI>(), "_helper2", _up.GetComponent<NewButtonUI>(), "_toggle", _driveToggle);
        int driveStarts = 0;
        driveChecker._successEvent.AddListener(() => driveStarts++);
        Play();
        Toggles1[0].ChangeState();

        checker.CheckBeforeStart();
        Assert.True(errorPug.activeSelf);
        Assert.False(Rotor.IsOn);
        Assert.Equal(-1f, new[] { CheckList.PVOPug, CheckList.PVOPPGTrub, CheckList.PVOPPGGluh }[closed]);
        // The Gluh score is reset so the winch check is seen on its own. A closed pug or pipe
        // preventer refuses the drive and a closed blind one does not, so for these cases the
        // score stays 0.
        CheckList.PVOPPGGluh = 0;
        driveChecker.CheckWinchDrive();
        Assert.Equal(winchRefused, winchError.activeSelf);
        Assert.Equal(winchRefused ? 0 : 1, driveStarts);
        Assert.Equal(winchRefused && closed == 2 ? -1 : 0, CheckList.PVOPPGGluh);
    }

    [Fact]
    public void D5_ChiselLoadAndWinchDrive_SwitchEachOtherOff()
    {
        BuildWinch(0, 0);
        Play();
        // Switching the drive on turns the chisel load off, and the drive brings axial load to 0.5
        // in 1.05 s. Switching the chisel back on turns the drive off, and the load holds at 0.5.
        _chiselToggle.ChangeState();
        _driveToggle.ChangeState();
        Assert.False(_chiselToggle.IsOn);
        Assert.False(Chisel.IsOn);
        Player.Run(1.05f);
        Assert.Equal(0.5f, Axial.Value);

        _chiselToggle.ChangeState();
        Assert.False(_driveToggle.IsOn);
        Assert.True(Chisel.IsOn);
        Player.Run(2);
        Assert.Equal(0.5f, Axial.Value);
    }

    [Fact]
    public void D5_LeverAtFastUnload_UnloadsThenRaisesWinchAndClampsPosition()
    {
        BuildWinch(2, 0, 0.5f);
        Play();
        // At position 2, the top, the up button is disabled and Up() changes nothing, so the
        // trigger stays off.
        Assert.False(_up.interactable);
        Assert.True(_down.interactable);
        _lever.Up();
        Assert.Equal(2, _lever.CurrentPosition);
        Assert.False(_leverTrigger.on);

        // At this position the drive unloads first: axial load falls from 0.5 to 0.125 in 0.55 s,
        // with hook weight 100 minus 0.125. At zero load the winch rises to 0.375 within the next
        // second.
        _driveToggle.ChangeState();
        Player.Run(0.55f);
        Assert.Equal(0.125f, Axial.Value);
        Assert.Equal(99.875f, Hook.Value);
        Player.Run(1);
        Assert.Equal(0f, Axial.Value);
        Assert.Equal(0.375f, _winch.CurrentHigh);

        // While the drive runs, the position request leaves the down button usable. With the drive
        // off, -3 is clamped to 0, which disables down, and one Up reaches the needed position 1.
        _lever.SetCurrentPosition(-3);
        Assert.True(_down.interactable);
        _driveToggle.ChangeState();
        _lever.SetCurrentPosition(-3);
        Assert.Equal(0, _lever.CurrentPosition);
        Assert.False(_down.interactable);
        _lever.Up();
        Assert.True(_leverTrigger.on);
    }
}
