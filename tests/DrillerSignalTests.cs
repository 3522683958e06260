/*
 * Exercises the level and consumption alarm components and the border input dialog. Each is built
 * in a scene and driven by hand. Level and Flow set a component's private fields by name. A test
 * calls Check to read the typed limit and arm the alarm, then changes the watched MenuValue and
 * calls CheckSignalling to see whether sound and lamp fire. Check has to come before
 * CheckSignalling, since the asserts only expect an armed alarm to sound.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DrillerSignalTests : DrillerScene
{
    /// <summary>
    /// The top flag picks which audio field gets the sound, so one helper builds both the upper and
    /// the lower level alarm.
    /// </summary>
    private SolutionLevelSignal Level(bool top, MenuValue level, InputField entry, AudioSource sound, GameObject lamp) =>
        Make<SolutionLevelSignal>(null, "_trigger", Trigger(), "_input", entry, "_isTopSignal", top, "_solutionLevel", level,
            top ? "_topSignallingAudio" : "_lowSignallingAudio", sound, "_signallingLightning", lamp);

    private SolutionConsumptionSignal Flow(MenuValue flow, InputField entry, AudioSource up, AudioSource down, GameObject lamp) =>
        Make<SolutionConsumptionSignal>(null, "_solutionConsumption", flow, "_trigger", Trigger(), "_input", entry,
            "_upSignallingAudio", up, "_downSignallingAudio", down, "_signallingLightning", lamp);

    [Fact]
    public void D7_ExpectedEntriesArmAlarms_TheySoundOncePastThreshold()
    {
        MenuValue level = Menu(), flow = Menu(30);
        InputField topEntry = Field("0.5"), lowEntry = Field("0.5"), flowEntry = Field("33.5");
        AudioSource topSound = Make<AudioSource>(), lowSound = Make<AudioSource>(), upSound = Make<AudioSource>(), downSound = Make<AudioSource>();
        GameObject levelLamp = Obj(), flowLamp = Obj();
        levelLamp.SetActive(false);
        flowLamp.SetActive(false);
        var top = Level(true, level, topEntry, topSound, levelLamp);
        var low = Level(false, level, lowEntry, lowSound, levelLamp);
        var speed = Flow(flow, flowEntry, upSound, downSound, flowLamp);
        Play();

        top.Check();
        low.Check();
        // The flag chooses the limit: true arms the upper one from the entry and false the lower
        // one, as the later asserts on IsUpSignalInstalled and IsDownSignalInstalled show.
        speed.Check(true);
        Assert.True(top._Trigger.on && low._Trigger.on && speed._Trigger.on);
        flowEntry.text = "27";
        speed.Check(false);
        Assert.True(speed._Trigger.on && speed.IsUpSignalInstalled && speed.IsDownSignalInstalled);

        // 0.4 is under the 0.5 top limit and the flow still reads 30, under 33.5, so neither alarm
        // may fire yet.
        level.OnValueChanged(0.4f);
        top.CheckSignalling();
        speed.CheckSignalling();
        Assert.False(topSound.isPlaying || levelLamp.activeSelf || upSound.isPlaying || flowLamp.activeSelf);

        // 0.6 passes the 0.5 top limit and 34 passes 33.5, so both sounds start and both lamps
        // light.
        level.OnValueChanged(0.6f);
        flow.OnValueChanged(34);
        top.CheckSignalling();
        speed.CheckSignalling();
        Assert.True(topSound.isPlaying && levelLamp.activeSelf && upSound.isPlaying && flowLamp.activeSelf);
        // Stopping the sounds and checking again shows that an alarm which already fired does not
        // restart while its value stays past the limit.
        topSound.Stop();
        upSound.Stop();
        top.CheckSignalling();
        speed.CheckSignalling();
        Assert.False(topSound.isPlaying || upSound.isPlaying);

        // -0.6 sets off the lower level alarm, and 26 falls below the 27 lower flow limit set
        // earlier.
        level.OnValueChanged(-0.6f);
        flow.OnValueChanged(26);
        low.CheckSignalling();
        speed.CheckSignalling();
        Assert.True(lowSound.isPlaying && downSound.isPlaying);
    }

    [Theory]
    [InlineData("0.7", true)]
    [InlineData("0", false)]
    public void D7_OtherLevelEntry_TriggerOffArmedOnlyIfNonzero(string entry, bool armed)
    {
        // An entry of 35 sits above the flow of 30, so Check(true) arms the upper flow limit
        // without switching the trigger on; an entry of 0 leaves both alarms unarmed.
        var low = Level(false, Menu(), Field(entry), Make<AudioSource>(), Obj());
        var flow = Flow(Menu(30), Field(entry == "0" ? "0" : "35"), Make<AudioSource>(), Make<AudioSource>(), Obj());
        Play();

        low.Check();
        flow.Check(true);
        Assert.False(low._Trigger.on || flow._Trigger.on);
        Assert.Equal(armed, low.IsLowSignalInstalled);
        Assert.Equal(armed, flow.IsUpSignalInstalled);
    }

    [Fact]
    public void D7_BorderSignal_AcceptsCommaNumberAndClosesButNotEmpty()
    {
        Button accept = Make<Button>(), cancel = Make<Button>();
        var entry = Field();
        var border = Make<BorderSignal>(null, "Accept", accept, "Cancel", cancel, "inputValue", entry);
        float accepted = -1;
        border.valueAccepted += value => accepted = value;
        Play();

        // Accepting with an empty entry keeps the dialog open and raises no valueAccepted event.
        accept.onClick.Invoke();
        Assert.True(border.gameObject.activeSelf);
        Assert.Equal(-1, accepted);
        // Setting the text rewrites a comma decimal with a trailing unit into a dot number, so
        // "12,5 м" becomes "12.5". Accept then reports 12.5 and closes the dialog.
        entry.text = "12,5 м";
        Assert.Equal("12.5", entry.text);
        accept.onClick.Invoke();
        Assert.Equal(12.5f, accepted);
        Assert.False(border.gameObject.activeSelf);

        // Cancel closes a reopened dialog as well.
        border.gameObject.SetActive(true);
        cancel.onClick.Invoke();
        Assert.False(border.gameObject.activeSelf);
    }
}
