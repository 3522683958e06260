/*
 * Each component handles one level alarm, top or low, chosen by _isTopSignal. Check turns the
 * scenario trigger on or off by comparing the entry with 0.5, stores the entry as the threshold
 * and arms the alarm if it is nonzero. CheckSignalling fires the armed alarm once, with sound and
 * light, when the level passes it.
 */
using UnityEngine;
using Scenarios;
using UnityEngine.UI;
using System.Globalization;

public class SolutionLevelSignal : MonoBehaviour
{
    [SerializeField] private Scenario_Trigger _trigger;
    [SerializeField] private InputField _input;
    [SerializeField] private bool _isTopSignal;
    [SerializeField] private MenuValue _solutionLevel;
    [SerializeField] private AudioSource _topSignallingAudio;
    [SerializeField] private AudioSource _lowSignallingAudio;
    [SerializeField] private GameObject _signallingLightning;

    private float _topSignal;
    private float _lowSignal;

    private bool _isTopSignalInstalled;
    private bool _isLowSignalInstalled;

    public Scenario_Trigger _Trigger { get { return _trigger; } }
    public bool IsTopSignalInstalled { get { return _isTopSignalInstalled; } }
    public bool IsLowSignalInstalled { get { return _isLowSignalInstalled; } }

    public void Check()
    {
        // The trigger test uses the entry as typed, before any negation. Invariant-culture parsing
        // makes the dot the decimal separator.
        if (Mathf.Abs(float.Parse(_input.text, CultureInfo.InvariantCulture) - 0.5f) < 0.001f)
        {
            _trigger.On();
        }
        else
        {
            _trigger.Off();
        }

        if (_isTopSignal)
        {
            _topSignal = float.Parse(_input.text, CultureInfo.InvariantCulture);

            if (_topSignal != 0)
            {
                _isTopSignalInstalled = true;
            }
        }
        else
        {
            // The low threshold is stored negated: an entry of 0.5 gives -0.5, so the alarm fires
            // once the level drops below -0.5.
            _lowSignal = -float.Parse(_input.text, CultureInfo.InvariantCulture);

            if (_lowSignal != 0)
            {
                _isLowSignalInstalled = true;
            }
        }
    }

    public void CheckSignalling()
    {
        if (_isTopSignal)
        {
            if (_isTopSignalInstalled && _topSignal < _solutionLevel.Value)
            {
                // Disarmed before the sound plays, so it sounds once per arming.
                _isTopSignalInstalled = false;
                _topSignallingAudio.Play();
                _signallingLightning.SetActive(true);
            }
        }
        else
        {
            if (_isLowSignalInstalled && _lowSignal > _solutionLevel.Value)
            {
                _isLowSignalInstalled = false;
                _lowSignallingAudio.Play();
                _signallingLightning.SetActive(true);
            }
        }
    }
}
