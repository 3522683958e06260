/*
 * One report row. float.MinValue marks a reading as absent, and any parsed value of zero or more
 * counts as set. Values are parsed with the current culture and the text is shown as entered.
 * GivenTime reads the time label back so SealingReport can compare minutes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;


public class SealingReportElement : MonoBehaviour
{
    [SerializeField] private Text _timeText;
    [SerializeField] private Text _dischargePressureText;
    [SerializeField] private Text _annularPressureText;

    private float _dischargePressure = float.MinValue;
    private float _annularPressure = float.MinValue;

    public bool IsDischargePressureSet { get { return _dischargePressure >= 0; } }
    public bool IsAnnularPressureSet { get { return _annularPressure >= 0; } }

    public string GivenTime { get { return _timeText.text; } }

    public void SetTime()
    {
        _timeText.text = DateTime.Now.ToString("HH:mm");
    }

    public void SetDischargePressure(string dischargePressure)
    {
        _dischargePressure = float.Parse(dischargePressure);
        _dischargePressureText.text = dischargePressure;
    }

    public void SetAnnularPressure(string annularPressure)
    {
        _annularPressure = float.Parse(annularPressure);
        _annularPressureText.text = annularPressure;
    }
}
