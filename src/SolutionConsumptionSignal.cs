/*
 * Sets and watches upper and lower alarms on fluid flow. Check parses the typed threshold and
 * turns the scenario trigger on if the threshold is within 1.001 of 110% (upper) or 90% (lower) of
 * current flow, and off otherwise. It then stores the threshold and arms the alarm if the
 * threshold is nonzero. CheckSignalling fires each armed alarm once when flow crosses it.
 */
using UnityEngine;
using Scenarios;
using UnityEngine.UI;
using System.Globalization;

public class SolutionConsumptionSignal : MonoBehaviour
{
    [SerializeField] private MenuValue _solutionConsumption;
    [SerializeField] private Scenario_Trigger _trigger;
    [SerializeField] private InputField _input;
    [SerializeField] private AudioSource _upSignallingAudio;
    [SerializeField] private AudioSource _downSignallingAudio;
    [SerializeField] private GameObject _signallingLightning;

    private float _upSignal;
    private float _downSignal;

    private bool _isUpSignalInstalled;
    private bool _isDownSignalInstalled;

    public Scenario_Trigger _Trigger { get { return _trigger; } }
    public bool IsUpSignalInstalled { get { return _isUpSignalInstalled; } }
    public bool IsDownSignalInstalled { get { return _isDownSignalInstalled; } }

    public void Check(bool up)
    {
        if (up)
        {
            // Example: with a flow of 30 the upper target is 33, so an entry of 33.5 turns the
            // trigger on and 35 turns it off.
            if (Mathf.Abs(float.Parse(_input.text, CultureInfo.InvariantCulture) - _solutionConsumption.Value*1.1f) < 1.001f)
            {
                _trigger.On();
            }
            else
            {
                _trigger.Off();
            }

            _upSignal = float.Parse(_input.text, CultureInfo.InvariantCulture);

            // A zero entry leaves any earlier arming in place rather than disarming the alarm.
            if (_upSignal != 0)
            {
                _isUpSignalInstalled = true;
            }
        }
        else
        {
            if (Mathf.Abs(float.Parse(_input.text, CultureInfo.InvariantCulture) - _solutionConsumption.Value * 0.9f) < 1.001f)
            {
                _trigger.On();
            }
            else
            {
                _trigger.Off();
            }

            _downSignal = float.Parse(_input.text, CultureInfo.InvariantCulture);

            if (_downSignal != 0)
            {
                _isDownSignalInstalled = true;
            }
        }
    }

    public void CheckSignalling()
    {
        if (_isUpSignalInstalled && _upSignal < _solutionConsumption.Value)
        {
            _upSignallingAudio.Play();
            // Disarming makes the alarm sound once; it rearms only through another Check. The
            // light is not turned off here.
            _isUpSignalInstalled = false;
            _signallingLightning.SetActive(true);
        }

        if (_isDownSignalInstalled && _downSignal > _solutionConsumption.Value)
        {
            _downSignallingAudio.Play();
            _isDownSignalInstalled = false;
            _signallingLightning.SetActive(true);
        }
    }
}
