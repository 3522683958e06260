using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Checks a clock time typed by the trainee against a target handed over by TimeScript, with two
/// minutes of slack either way. Check switches the scenario trigger on or off; the window's buttons
/// only hide it.
/// </summary>
public class TimeInput : MonoBehaviour
{
    [SerializeField] private Button Accept;
    [SerializeField] private Button Cancel;
    [SerializeField] private InputField inputValue;
    [SerializeField] private Scenario_Trigger _trigger;
    [SerializeField] private string NeededValue = "";

    
    private List<string> _neededValues;

    public Scenario_Trigger _Trigger => _trigger;
    

    /// <summary>
    /// Expects "HH:mm" text. For "10:15", the accepted list is 10:13 through 10:17, and for "10:00"
    /// it is 09:58 through 10:02. Must run before Check, which reads _neededValues.
    /// </summary>
    public void SetNeededValue(string value)
    {
        NeededValue = value;
        _neededValues = new List<string>();

        for (int i = -2; i <= 2; i++)
        {
            string str = System.DateTime.ParseExact(value, "HH:mm", null).AddMinutes(i).ToString("HH:mm");
            _neededValues.Add(str);
            Debug.Log(str);
        }
    }

    public void Check()
    {
        // Only exact string matches count, so "10:15 " or "9:15" fail.
        if (_neededValues.Contains(inputValue.text))
        {
            _trigger.On();
        }
        else
        {
            _trigger.Off();
        }
    }

    private void Start()
    {
        Cancel.onClick.AddListener(HideWindow);
        Accept.onClick.AddListener(AcceptValue);
    }

    private void OnEnable()
    {
    }

    private void HideWindow()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Closes only when something has been typed; scoring happens in Check.
    /// </summary>
    private void AcceptValue()
    {
        if (inputValue.text != "")
        {
            HideWindow();
        }
    }
}
