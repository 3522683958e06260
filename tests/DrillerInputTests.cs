/*
 * Checks the driller's entry windows. The time entry is accepted within two minutes, across
 * midnight too. Numeric entries are compared with a needed value, and the density window ignores
 * text that is not a number. It also checks how menus format numbers, and input filters that turn
 * commas into dots and drop other characters.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DrillerInputTests : DrillerScene
{
    /// <summary>
    /// The accept button can be passed in, so a test can click it.
    /// </summary>
    private TimeInput Time(InputField entry, Button accept = null) => Make<TimeInput>(null, "Accept", accept ?? Make<Button>(),
        "Cancel", Make<Button>(), "inputValue", entry, "_trigger", Trigger());

    [Fact]
    public void D9_EntriesCheckedAgainstRecordedValues()
    {
        var accept = Make<Button>();
        InputField timeEntry = Field(), entry = Field(), densityEntry = Field();
        var time = Time(timeEntry, accept);
        var clock = Make<TimeScript>(null, "_text", Make<Text>(), "_input", time);
        var check = Make<InputCheckClass>(null, "_input", entry, "_trigger", Trigger());
        var density = Menu(1.2f);
        var densityWindow = Make<SolutionDensity>(null, "_input", densityEntry, "_menuValue", density);
        Play();

        clock.SetTimeValue();
        // The first click leaves the window shown. Only after a time passes the check does a click
        // close it.
        accept.onClick.Invoke();
        Assert.True(time.gameObject.activeSelf);
        timeEntry.text = DateTime.Now.AddMinutes(-1).ToString("HH:mm");
        time.Check();
        Assert.True(time._Trigger.on);
        accept.onClick.Invoke();
        Assert.False(time.gameObject.activeSelf);

        // "2.5004" passes and "2.502" fails, so the tolerance lies between 0.0004 and 0.002.
        check.SetNeededValue(2.5f);
        entry.text = "2.5004";
        check.Check();
        Assert.True(check._Trigger.on);
        entry.text = "2.502";
        check.Check();
        Assert.False(check._Trigger.on);

        // The window starts with the menu's value. "abc" is ignored and the earlier 1.25 stays.
        Assert.Equal("1.2", densityEntry.text);
        densityEntry.text = "1.25";
        densityWindow.Accept();
        densityEntry.text = "abc";
        densityWindow.Accept();
        Assert.Equal(1.25f, density.Value);
        Assert.Equal("1.25", density.ValueText);
    }

    [Theory]
    [InlineData("10:00", "09:58", true)]
    [InlineData("23:59", "00:01", true)]
    [InlineData("10:15", "10:18", false)]
    public void D9_TimeWithinTwoMinutesAcrossHours_Accepted(string recorded, string entered, bool accepted)
    {
        var entry = Field(entered);
        var time = Time(entry);
        Play();

        time.SetNeededValue(recorded);
        time.Check();
        Assert.Equal(accepted, time._Trigger.on);
    }

    [Theory]
    [InlineData(true, false, 3.9f, "3")]
    [InlineData(false, true, 2.37f, "2.3")]
    [InlineData(false, true, -2.37f, "-2.3")]
    [InlineData(false, false, 2.5f, "2.50")]
    public void D9_MenuAndSubMenuFormats(bool isInteger, bool isTenth, float value, string shown)
    {
        var menu = Make<MenuValue>(null, "_text", Make<Text>(), "_isInteger", isInteger, "_isTenth", isTenth);
        var subText = Make<Text>();
        var subMenu = Make<TransferValueToSubMenu>(null, "_text", subText, "_isInteger", isInteger, "_isTenth", isTenth);
        Play();

        menu.OnValueChanged(value);
        subMenu.OnValueChanged(value);
        Assert.Equal(shown, menu.ValueText);
        Assert.Equal(shown, subText.text);
    }

    [Fact]
    public void D9_InputFilters_CleanCommasAndSigns()
    {
        var corrected = Make<InputField>();
        corrected.gameObject.AddComponent<InputCorrector>();
        var source = Make<InputField>();
        var copy = Field();
        Set(source.gameObject.AddComponent<TransferValue>(), "_otherInput", copy);
        var dotted = Make<InputField>();
        var validate = dotted.gameObject.AddComponent<ValidateDot>();
        Play();

        corrected.text = "1,5a";
        source.text = "2,5x";
        // The corrector rewrites its own field. TransferValue leaves its source as typed and
        // writes the cleaned text to the other field.
        Assert.Equal("1.5", corrected.text);
        Assert.Equal("2,5x", source.text);
        Assert.Equal("2.5", copy.text);
        // A comma is turned into a dot, and a minus sign is rejected as '\0'. On end of edit, an
        // empty field becomes "0" while "3" is kept.
        Assert.Equal('.', dotted.onValidateInput("", 0, ','));
        Assert.Equal('\0', dotted.onValidateInput("", 0, '-'));
        validate.OnEndEdit();
        Assert.Equal("0", dotted.text);
        dotted.text = "3";
        validate.OnEndEdit();
        Assert.Equal("3", dotted.text);
    }
}
