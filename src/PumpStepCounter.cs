/*
 * Counts pump strokes from both pumps' speeds and shows the whole count on every label.
 * ResetStepsCount sets it back to zero.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PumpStepCounter : MonoBehaviour
{
    [SerializeField] private List<Text> _stepsTexts;
    [SerializeField] private PumpMM _pump1;
    [SerializeField] private PumpMM _pump2;

    private float _stepsCount;
    private bool IsPumpsEnabled => _pump1.IsOn || _pump2.IsOn;

    public void ResetStepsCount()
    {
        _stepsCount = 0f;
        SetStepsText();
    }

    private void Start()
    {
        SetStepsText();
    }

    private void Update()
    {
        if (!IsPumpsEnabled) return;
        if (_pump1.IsOn)
        {
            // Speed is per minute, so one pump at 60 adds 1 per second and two pumps at 60 add 2.
            // The labels show the floor, so 2.9 reads 2.
            _stepsCount += _pump1.Speed * Time.deltaTime / 60f;
        }
        if (_pump2.IsOn)
        {
            _stepsCount += _pump2.Speed * Time.deltaTime / 60f;
        }
        SetStepsText();
    }

    private void SetStepsText()
    {
        foreach (var text in _stepsTexts)
        {
            text.text = Mathf.FloorToInt(_stepsCount).ToString();
        }
    }
}
