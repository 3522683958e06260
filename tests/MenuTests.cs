/*
 * Tests the scenario chooser menu. SetScenario presses the matching mode and scenario buttons,
 * leaves only those visible, and shows and voices that scenario's notification. 0 and negative
 * numbers take other paths. Menu builds the chooser with buttons whose clicks append to _clicked,
 * so the click order can be compared as one string. A last test checks that opening a link hands
 * the address to the application.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : SceneTest
{
    /// <summary>
    /// Each click adds its kind and index followed by a space, in click order.
    /// </summary>
    private string _clicked = "";
    private Button[] _scenarios, _education, _modes;
    private AudioClip[] _sounds;
    private Text _panel;
    private AudioSource _audio;

    private ChooseScenarioWeb Menu()
    {
        Button[] Buttons(string kind, int count) => Enumerable.Range(0, count).Select(i =>
        {
            var button = Make<Button>(kind + i);
            button.onClick.AddListener(() => _clicked += kind + i + " ");
            return button;
        }).ToArray();
        _scenarios = Buttons("scenario", 8);
        _education = Buttons("education", 2);
        _modes = Buttons("mode", 2);
        // One clip per scenario, indexed from zero, so scenario n should play clip n-1.
        _sounds = Enumerable.Range(0, 8).Select(i => new AudioClip()).ToArray();
        _panel = Make<Text>("Notification");
        _panel.gameObject.SetActive(false);
        _audio = Make<AudioSource>();
        // Eight notification texts numbered from 1, matching the eight scenario buttons.
        var menu = Make<ChooseScenarioWeb>(null, "_scenarioButtons", _scenarios.Select(b => b.gameObject), "_educationButtons", _education.Select(b => b.gameObject),
            "_modeButtons", _modes.Select(b => b.gameObject), "_scenarioNotifications", Enumerable.Range(1, 8).Select(i => "Сценарий " + i),
            "_notificationSounds", _sounds, "_notificationAudioSource", _audio, "_notificationPanel", _panel.gameObject, "_notificationText", _panel);
        Play();
        return menu;
    }

    [Theory]
    [InlineData(3, 0)]
    [InlineData(8, 1)]
    public void E3_SetScenario_ClicksModeAndScenarioAndVoicesNotification(int number, int mode)
    {
        Menu().SetScenario(number);

        // Scenario 3 must press mode0 before scenario2, and scenario 8 must press mode1 before
        // scenario7. Scenario buttons are indexed from zero.
        Assert.Equal($"mode{mode} scenario{number - 1} ", _clicked);
        Assert.Equal(new[] { number - 1 }, Enumerable.Range(0, 8).Where(i => _scenarios[i].gameObject.activeSelf));
        Assert.Equal(new[] { mode }, Enumerable.Range(0, 2).Where(i => _modes[i].gameObject.activeSelf));
        Assert.All(_education, b => Assert.False(b.gameObject.activeSelf));
        Assert.True(_panel.gameObject.activeSelf);
        Assert.Equal("Сценарий " + number, _panel.text);
        Assert.Same(_sounds[number - 1], _audio.clip);
        Assert.True(_audio.isPlaying);
    }

    [Theory]
    [InlineData(0, false)]
    [InlineData(-1, true)]
    public void E3_SetScenarioTrainingOrNegative_ShowsTrainingOrChangesNothing(int number, bool scenariosShown)
    {
        var menu = Menu();
        // Hiding the training buttons first lets the test see whether SetScenario shows them
        // again.
        foreach (Button button in _education) button.gameObject.SetActive(false);

        // Number 0 hides every scenario button and shows the training ones. -1 leaves the buttons
        // as built. Neither clicks anything or shows a notification.
        menu.SetScenario(number);

        Assert.All(_scenarios, b => Assert.Equal(scenariosShown, b.gameObject.activeSelf));
        Assert.All(_education, b => Assert.Equal(!scenariosShown, b.gameObject.activeSelf));
        Assert.All(_modes, b => Assert.True(b.gameObject.activeSelf));
        Assert.Equal(("", false), (_clicked, _panel.gameObject.activeSelf));
    }

    [Fact]
    public void E3_OpenUrl_HandsAddressToApplication()
    {
        var link = Make<openURL>();
        Play();
        var output = new StringWriter();
        TextWriter console = Console.Out;
        // Console output is captured because the address is expected there with an OpenURL prefix.
        // The finally block puts the old writer back even when Open throws.
        Console.SetOut(output);
        try
        {
            link.Open("http://127.0.0.1/help");
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Equal("OpenURL: http://127.0.0.1/help", output.ToString().Trim());
    }
}
