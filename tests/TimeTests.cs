/*
 * Tests pause, time scaling, closing and master volume by calling the components' public methods.
 * They check Time.timeScale, panel, light and button states, the static pause flag,
 * AudioListener.volume, scene reloads and application quits.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TimeTests : SceneTest
{
    /// <summary>
    /// Creates inactive objects named Light0, Light1 and so on, used as the scaler's indicator
    /// lights.
    /// </summary>
    private List<GameObject> Lights(int count)
    {
        var lights = new List<GameObject>();
        for (int i = 0; i < count; i++)
        {
            lights.Add(new GameObject("Light" + i));
            lights[i].SetActive(false);
        }
        return lights;
    }

    [Fact]
    public void E2_PauseScaleReloadAndVolume_FollowTheButtons()
    {
        var panel = Make<Text>("PausePanel").gameObject;
        var pause = Make<PauseApplication>(null, "_pausePanel", panel);
        var lights = Lights(5);
        // Index 2 gives a time scale of 10 after Play; SetScaleFactor(4) moves the light to index
        // 4 and the scale to 50, but only while not paused.
        var scaler = Make<TimeScaler>(null, "_greenButtons", lights, "_currentIndex", 2);
        var close = Make<CloseReport>();
        var volume = Make<AAudioVolume>();
        var pausedAtLoad = new List<bool>();
        // Records the pause flag at each level load. After Close with the flag set, the list holds
        // one false, so a reload happened with the flag cleared.
        Player.Levels.Add(() => pausedAtLoad.Add(PauseApplication.IsApplicationPause));
        Play();
        Assert.Equal(10f, Time.timeScale);

        pause.Pause();
        Assert.True(panel.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        scaler.SetScaleFactor(4);
        Assert.Equal((0f, true, false), (Time.timeScale, lights[2].activeSelf, lights[4].activeSelf));
        pause.Resume();
        Assert.False(panel.activeSelf);
        Assert.Equal(10f, Time.timeScale);
        scaler.SetScaleFactor(4);
        Assert.Equal((50f, false, true), (Time.timeScale, lights[2].activeSelf, lights[4].activeSelf));

        volume.SetMasterVolume(true);
        Assert.Equal(0.2f, AudioListener.volume);
        volume.SetMasterVolume(false);
        Assert.Equal(1f, AudioListener.volume);

        PauseApplication.IsApplicationPause = true;
        close.Close();
        Assert.Equal(new[] { false }, pausedAtLoad);
        Assert.Empty(Object.FindObjectsOfType<TimeScaler>());
    }

    [Fact]
    public void E2_CloseInXapiMode_QuitsWithoutReload()
    {
        // In xAPI mode Close quits once and loads nothing.
        var close = Make<CloseReport>(null, "_isXapi", true);
        int loads = 0, quits = 0;
        Player.Levels.Add(() => loads++);
        Application.quitting += () => quits++;
        Play();

        close.Close();

        Assert.Equal((0, 1), (loads, quits));
    }

    [Fact]
    public void E2_PauseWithoutPanel_LocksPauseButtonAndNewSceneStartsUnpaused()
    {
        var button = Make<Button>("PauseButton");
        var pause = Make<PauseApplication>(null, "_pauseButton", button);
        Play();
        Time.timeScale = 2;

        pause.PauseWithoutPanel();
        Assert.Equal((false, 0f, true), (button.interactable, Time.timeScale, PauseApplication.IsApplicationPause));
        pause.ResumeWithoutPanel();
        Assert.Equal((true, 2f, false), (button.interactable, Time.timeScale, PauseApplication.IsApplicationPause));

        // A stale pause flag is cleared by UnPauseStart within one frame.
        PauseApplication.IsApplicationPause = true;
        Make<UnPauseStart>();
        Player.Frame(0.02f);
        Assert.False(PauseApplication.IsApplicationPause);
    }
}
