/*
 * Sets up the scenario menu from a scenario number. Zero shows the education and mode buttons.
 * Other values select one scenario, click the matching mode button, hide the rest, and show and
 * voice a notification. The number is kept in a static field shared by all instances, and
 * SetNumber only stores it without touching the UI.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChooseScenarioWeb : MonoBehaviour
{
    [SerializeField] private List<GameObject> _scenarioButtons;
    [SerializeField] private List<GameObject> _educationButtons;
    [SerializeField] private List<GameObject> _modeButtons;
    [SerializeField] private List<string> _scenarioNotifications;
    [SerializeField] private List<AudioClip> _notificationSounds;
    [SerializeField] private AudioSource _notificationAudioSource;

    [SerializeField] private GameObject _notificationPanel;
    [SerializeField] private Text _notificationText;
    private static bool _isXapi = false;

    /// <summary>
    /// Static, so the chosen number outlives this instance and scene changes; it starts at -1.
    /// </summary>
    private static int _scenarioNumber = -1;

    public void SetNumber(int number)
    {
        _scenarioNumber = number;
    }
    public void SetScenario(int number)
    {
        _scenarioNumber = number;
        // Negative numbers are stored but change nothing on screen.
        if (number <= -1)
            return;

        if (number == 0) //Режим обучения
        {
            for (int i = 0; i < _scenarioButtons.Count; i++)
            {
                _scenarioButtons[i].SetActive(false);
            }
            foreach (var button in _educationButtons)
            {
                button.SetActive(true);
            }
            foreach (var button in _modeButtons)
            {
                button.SetActive(true);
            }
            return;
        }

        // Shifts to a zero-based index into the scenario, notification and sound lists, which must
        // line up entry for entry; e.g. 3 becomes index 2.
        number--;

        // Indices 0 to 5 (numbers 1 to 6) click mode button 0 and hide button 1, and larger
        // indices do the reverse; e.g. 8 becomes index 7 and uses button 1.
        if (number <= 5) //Без приборного контроля
        {
            _modeButtons[1].SetActive(false);
            _modeButtons[0].GetComponent<Button>().onClick?.Invoke();

            foreach (var button in _educationButtons)
            {
                button.SetActive(false);
            }
            for (int i = 0; i < _scenarioButtons.Count; i++)
            {
                if (i != number)
                    _scenarioButtons[i].SetActive(false);
                else
                {
                    _scenarioButtons[i].GetComponent<Button>().onClick?.Invoke();
                    _notificationText.text = _scenarioNotifications[i];
                    _notificationPanel.SetActive(true);
                    _notificationAudioSource.clip = _notificationSounds[i];
                    _notificationAudioSource.Play();
                }
            }
        }
        else //С приборным контролем
        {
            _modeButtons[0].SetActive(false);
            _modeButtons[1].GetComponent<Button>().onClick?.Invoke();

            foreach (var button in _educationButtons)
            {
                button.SetActive(false);
            }
            for (int i = 0; i < _scenarioButtons.Count; i++)
            {
                if (i != number)
                    _scenarioButtons[i].SetActive(false);
                else
                {
                    _scenarioButtons[i].GetComponent<Button>().onClick?.Invoke();
                    _notificationText.text = _scenarioNotifications[i];
                    _notificationPanel.SetActive(true);
                    _notificationAudioSource.clip = _notificationSounds[i];
                    _notificationAudioSource.Play();
                }
            }
        }
    }

    void Start()
    {
    }
}
