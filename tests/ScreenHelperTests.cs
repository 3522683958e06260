/*
 * Drives the screen's interface helpers through scenes built by SceneTest. Each test wires
 * components by their serialized field names, plays the scene, and calls their handlers or button
 * events. It then advances time with Player.Run and asserts on active flags, transforms, texts and
 * event counters. Each asserted timing brackets a delay between a run that is too short and one
 * that is long enough.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ScreenHelperTests : SceneTest
{
    /// <summary>
    /// Unlike SceneTest.Obj, this object holds a Text, so its transform is a RectTransform, which
    /// the casts below rely on. Because this method belongs to the derived class and is applicable,
    /// calls that pass only a name resolve to it rather than to the base overload.
    /// </summary>
    private GameObject Obj(string name, bool active = true)
    {
        var gameObject = Make<Text>(name).gameObject;
        gameObject.SetActive(active);
        return gameObject;
    }

    /// <summary>
    /// Only the button is set, and it defaults to a left click; the right click is used where a
    /// handler must ignore it.
    /// </summary>
    private static PointerEventData Click(PointerEventData.InputButton button = PointerEventData.InputButton.Left) => new PointerEventData { button = button };

    [Fact]
    public void E4_PanelScalerButtons_ExpandOnTopAndMinimiseBack()
    {
        // Placing the object at (x, x, 0) with anchors from anchor to anchor + 0.5 lets the
        // expected strings be read back. The large target gives (100, 100, 0), (0.25, 0.25) and
        // (0.75, 0.75); the small one gives (10, 10, 0), (0, 0) and (0.5, 0.5).
        RectTransform Rect(float x, float anchor)
        {
            var rect = (RectTransform)Obj("Rect" + x).transform;
            rect.position = new Vector3(x, x, 0);
            rect.anchorMin = new Vector2(anchor, anchor);
            rect.anchorMax = new Vector2(anchor + 0.5f, anchor + 0.5f);
            return rect;
        }
        Button expand = Make<Button>("Expand"), minimize = Make<Button>("Minimize");
        minimize.gameObject.SetActive(false);
        RectTransform small = Rect(10, 0), large = Rect(100, 0.25f);
        var panel = Make<PanelScaler>(null, "expandButton", expand, "minimizeButton", minimize, "ExpandedScale", large, "MinimazedScale", small);
        // This object is added after the panel, so the panel is not the last child before it
        // expands. When expanded, the panel is expected at the last index, childCount - 1, and
        // minimising returns it to place.
        Obj("Sibling");
        int started = 0, finished = 0;
        panel.ScaleChangedStart += () => started++;
        panel.ScaleChangedFinish += () => finished++;
        Play();
        int place = panel.transform.GetSiblingIndex();
        string State() => $"{panel.transform.position} {((RectTransform)panel.transform).anchorMin} {((RectTransform)panel.transform).anchorMax} {panel.transform.GetSiblingIndex()} {expand.gameObject.activeSelf} {minimize.gameObject.activeSelf}";

        expand.onClick.Invoke();
        // Half a second in, the start event has fired once and the finish event has not. By 1.02 s
        // the panel holds the large target's position and anchors, and the two buttons have
        // swapped.
        Player.Run(0.5f);
        Assert.Equal((1, 0), (started, finished));
        Player.Run(0.52f);
        Assert.Equal($"(100, 100, 0) (0.25, 0.25) (0.75, 0.75) {Root.transform.childCount - 1} False True", State());
        // With scaled time frozen, minimising still completes within 1.02 s, and both events reach
        // a count of two.
        Time.timeScale = 0;
        minimize.onClick.Invoke();
        Player.Run(1.02f);
        Assert.Equal($"(10, 10, 0) (0, 0) (0.5, 0.5) {place} True False", State());
        Assert.Equal((2, 2), (started, finished));
    }

    [Fact]
    public void E4_LeverOnScalingPanel_FollowsItsPointOnlyWhileScaling()
    {
        Button expand = Make<Button>("Expand"), down = Make<Button>("Down"), up = Make<Button>("Up");
        down.gameObject.AddComponent<NewButtonUI>();
        up.gameObject.AddComponent<NewButtonUI>();
        var panel = Make<PanelScaler>(null, "expandButton", expand, "minimizeButton", Make<Button>("Minimize"),
            "ExpandedScale", Obj("Large").transform, "MinimazedScale", Obj("Small").transform);
        var point = Obj("Point").transform;
        var lever = Make<ToggleController>(null, "_panelScaler", panel, "_yPositions", new[] { point }, "_helperDown", down,
            "_helperUp", up, "_trigger", Make<Scenario_Trigger>());
        Play();

        expand.onClick.Invoke();
        // The point moves after scaling has started, and the lever reaches x 5, so it tracks the
        // point during the change. The later move to 9 comes after the scaling is over and leaves
        // the lever at 5.
        point.position = new Vector3(5, 5, 0);
        Player.Run(0.5f);
        Assert.Equal(5f, lever.transform.position.x);
        Player.Run(0.6f);
        point.position = new Vector3(9, 9, 0);
        Player.Run(0.1f);
        Assert.Equal(5f, lever.transform.position.x);
    }

    [Fact]
    public void E4_Helpers_HidesPanelAfterPointerAwayLongEnough()
    {
        var panel = Obj("Helper", false);
        var helper = Make<Helpers>(null, "_helpers", panel);
        int hidden = 0;
        helper._disableEvent.AddListener(() => hidden++);
        Play();

        // Only 3 s pass after the first exit before re-entry, so that exit hides nothing. After
        // the last exit the panel is still shown at 4.8 s and hidden by 5.3 s. The repeated exit
        // adds no second hide event.
        helper.OnPointerEnter(Click());
        helper.OnPointerExit(Click());
        Player.Run(3f);
        helper.OnPointerEnter(Click());
        helper.OnPointerExit(Click());
        helper.OnPointerExit(Click());
        Player.Run(4.8f);
        Assert.True(panel.activeSelf);
        Player.Run(0.5f);
        Assert.False(panel.activeSelf);
        Assert.Equal(1, hidden);
    }

    [Fact]
    public void E4_NewButtonUi_FiresOnlyWhileEnabledAndReleasesWhenLocked()
    {
        var events = new List<string>();
        var pedal = Make<NewButtonUI>();
        UnityEvent down = new UnityEvent(), up = new UnityEvent();
        down.AddListener(() => events.Add("down"));
        up.AddListener(() => events.Add("up"));
        Set(pedal, "_onMouseDown", down);
        Set(pedal, "_onMouseUp", up);
        var button = Make<Button>();
        var locker = Make<DisableAllButtons>(null, "_buttons", new[] { button }, "_newButtonsUi", new[] { pedal });
        var unlocker = Make<EnableButtonsForSuppervisor>(null, "_buttons", new[] { button }, "_buttonsUI", new[] { pedal });
        Play();

        // Expected trace: the right click is ignored. Then come down, and up on the first MouseUp
        // only, then down again. The lock releases the held pedal with up, and presses while
        // locked add nothing. After unlocking, down and up fire again.
        pedal.OnPointerDown(Click(PointerEventData.InputButton.Right));
        pedal.OnPointerDown(Click());
        pedal.MouseUp();
        pedal.MouseUp();
        pedal.OnPointerDown(Click());
        locker.DisableButtons();
        Assert.False(button.interactable);
        pedal.OnPointerDown(Click());
        pedal.OnPointerUp(Click());
        unlocker.EnableButtons();
        Assert.True(button.interactable);
        pedal.OnPointerDown(Click());
        pedal.OnPointerUp(Click());

        Assert.Equal("down up down up down up", string.Join(" ", events));
    }

    [Fact]
    public void E4_TimedHelpers_RestoreAfterTheirTimes()
    {
        var error = Make<DisableError>("Error");
        var button = Make<Button>();
        var sleeper = Make<SleepButtons>();
        GameObject green = Obj("Green", false), sent = Obj("Sent", false), text = Obj("Text");
        var report = Make<SendReport>(null, "_green", green, "_reportSended", sent);
        var disabler = Make<TextUIDisabler>(null, "_textPanel", text);
        Play();
        Time.timeScale = 2;
        sleeper.SleepButton(button);
        report.ReportSend();
        disabler.DisableTextPanel();
        Assert.Equal((false, true, true, false), (button.interactable, green.activeSelf, sent.activeSelf, text.activeSelf));

        // Under time scale 2, DisableError hides its own object between 2.4 and 2.6 s. The green
        // mark shows and the text stays hidden until between 6.8 and 7.2 s, when both marks go off
        // and the text returns. The slept button stays off until between 29.2 and 30.2 s.
        Player.Run(2.4f);
        Assert.True(error.gameObject.activeSelf);
        Player.Run(0.2f);
        Assert.False(error.gameObject.activeSelf);
        Player.Run(4.2f);
        Assert.Equal((true, false), (green.activeSelf, text.activeSelf));
        Player.Run(0.4f);
        Assert.Equal((false, false, true), (green.activeSelf, sent.activeSelf, text.activeSelf));
        Player.Run(22f);
        Assert.False(button.interactable);
        Player.Run(1f);
        Assert.True(button.interactable);

        // Two calls in a row leave the text panel shown.
        disabler.DisableTextPanel();
        disabler.DisableTextPanel();
        Assert.True(text.activeSelf);
    }

    [Fact]
    public void E4_ListTogglers_SetExactlyTheListedObjects()
    {
        GameObject[] items = Enumerable.Range(0, 4).Select(i => Obj("Item" + i)).ToArray();
        var menu = Make<DisableMenu>(null, "_menuElements", items.Take(2));
        var subMenu = Make<DisableSubMenu>(null, "_subMenus", items.Skip(2));
        var conclusion = Make<ConslusionChoose>(null, "_conclusionLightnings", items);
        var selecter = Make<InstructionSelecter>(null, "_selectedGO", items[3]);
        var lightning = Obj("Lightning", false);
        var parameter = Make<OperatingParameter>(null, "_lightning", lightning);
        Play();
        bool[] Shown() => items.Select(i => i.activeSelf).ToArray();

        // The lightning shows once the scene plays and hides when the component is disabled.
        Assert.True(lightning.activeSelf);
        parameter.enabled = false;
        Assert.False(lightning.activeSelf);
        menu.DisableAll();
        Assert.Equal(new[] { false, false, true, true }, Shown());
        // Deactivating the sub-menu's object hides its two listed items without a call.
        subMenu.gameObject.SetActive(false);
        Assert.Equal(new[] { false, false, false, false }, Shown());
        menu.EnableAll();
        selecter.Select();
        Assert.Equal(new[] { true, true, false, true }, Shown());
        // ChooseConclusion shows the item at that index and hides the rest. Index 4 matches none
        // of the four items, so every item ends hidden.
        conclusion.ChooseConclusion(2);
        Assert.Equal(new[] { false, false, true, false }, Shown());
        conclusion.ChooseConclusion(4);
        Assert.Equal(new[] { false, false, false, false }, Shown());
    }

    [Theory]
    [InlineData(true, "был обнаружен.")]
    [InlineData(false, "не был обнаружен.")]
    public void E4_ZoomAudioAndSignLine_FollowTheirInputs(bool detected, string ending)
    {
        var slider = Make<Slider>();
        var picture = Obj("Picture");
        var zoom = Make<ZoomImage>();
        zoom.ob = (RectTransform)picture.transform;
        zoom.slider = slider;
        var audio = Make<AudioSource>();
        var player = Make<PlayAudioScript>(null, "_audioSource", audio);
        var log = Make<Text>("Log");
        log.text = "Отчет";
        var sign = Make<InderectSignDetect>(null, "_textToOutput", log);
        sign.SetOutput(true);
        if (detected) sign.Detect();
        Play();

        // The slider value 2.5 becomes the picture's x and y scale, with z staying 1; Reset puts
        // the slider back to 1.
        slider.value = 2.5f;
        zoom.Zoom();
        Assert.Equal("(2.5, 2.5, 1)", picture.transform.localScale.ToString());
        zoom.Reset();
        Assert.Equal(1f, slider.value);
        var clip = new AudioClip();
        player.PlayAudio(clip);
        // A null clip leaves the earlier clip set and playing.
        player.PlayAudio(null);
        Assert.Equal((clip, true), (audio.clip, audio.isPlaying));
        // The sign line is appended between 0.46 and 0.52 s, on a new line after the existing
        // text. Its ending follows the detected flag, which was set before Play.
        Player.Run(0.46f);
        Assert.Equal("Отчет", log.text);
        Player.Run(0.06f);
        Assert.Equal("Отчет" + Environment.NewLine + "Косвенный признак перелива (увеличение скорости проходки) " + ending, log.text);
    }
}
