/*
 * Holds one row of the drilling report. Each setter parses typed text, stores the number and shows
 * it with at most two decimals, and SetTime stamps the row with the clock time. Every reading
 * field starts at float.MinValue, so the Is...Set properties tell callers whether a value has been
 * entered yet.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DrillingReportElement : MonoBehaviour
{
    #region Serialize fields

    [SerializeField] private UnityEngine.UI.Text _timeText;
    [SerializeField] private UnityEngine.UI.Text _gasContentText;
    [SerializeField] private UnityEngine.UI.Text _mechanicalSpeedText;
    [SerializeField] private UnityEngine.UI.Text _fluidLevelText;
    [SerializeField] private UnityEngine.UI.Text _fluidSpeedText;

    #endregion

    #region private fields

    /// <summary>
    /// float.MinValue means the value has not been entered. Gas content, mechanical speed and fluid
    /// speed count as set only when they are zero or more. Fluid level counts as set for any parsed
    /// value, negatives included.
    /// </summary>
    private float _gasContent = float.MinValue;                 // СОДЕРЖАНИЕ ГАЗА В БУРОВОМ РАСТВОРЕ [%%]
    private float _mechanicalSpeed = float.MinValue;            // МЕХАНИЧЕСКОЙ СКОРОСТИ БУРЕНИЯ [%м/час]
    private float _fluidLevel = float.MinValue;                 // УРОВНЯ БУРОВОГО РАСТВОРА В ПРИЕМНОЙ ЕМКОСТИ [%м3]
    private float _fluidSpeed = float.MinValue;                 // СКОРОСТИ ИЗМЕНЕНИЯ УРОВНЯ РАСТВОРА В ПРИЕМНОЙ ЕМКОСТИ [%м3/мин]

    #endregion

    public bool IsGasContentSet => _gasContent >= 0;

    public bool IsMechanicalSpeedSet => _mechanicalSpeed >= 0;

    public bool IsFluidLevelSet => _fluidLevel > float.MinValue;

    public bool IsFluidSpeedSet => _fluidSpeed >= 0;

    public string GivenTime => _timeText.text;

    #region Setters

    public void SetTime()
    {
        // Uses the local clock in 24-hour hours and minutes, e.g. 14:05. GivenTime reads this text
        // back.
        _timeText.text = System.DateTime.Now.ToString("HH:mm");
    }

    public void SetGasContent(string gasContent)
    {
        // float.Parse uses the current culture and throws on empty or malformed text, so the field
        // and label stay as they were. The "0.##" format drops trailing zeros: 2.50 shows as 2.5
        // and 3.456 as 3.46.
        _gasContent = float.Parse(gasContent);
        _gasContentText.text = _gasContent.ToString("0.##");
    }

    public void SetMechanicalSpeed(string mechanicalSpeed)
    {
        _mechanicalSpeed = float.Parse(mechanicalSpeed);
        _mechanicalSpeedText.text = _mechanicalSpeed.ToString("0.##");
    }

    public void SetFluidLevel(string fluidLevel)
    {
        _fluidLevel = float.Parse(fluidLevel);
        _fluidLevelText.text = _fluidLevel.ToString("0.##");
    }

    public void SetFluidSpeed(string fluidSpeed)
    {
        _fluidSpeed = float.Parse(fluidSpeed);
        _fluidSpeedText.text = _fluidSpeed.ToString("0.##");
    }

    #endregion
}
