/*
 * Drives a value-entry window. The input is cleaned as it is typed, and Cancel hides the window.
 * Accept parses the text with the invariant culture, raises valueAccepted with the number and then
 * hides the window. An empty field, or text that is no number (such as "." or "1.2.3"), makes
 * Accept do nothing and leaves the window open.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class BorderSignal : MonoBehaviour
{
    [SerializeField] private Button Accept;
    [SerializeField] private Button Cancel;
    [SerializeField] private InputField inputValue;

    /// <summary>
    /// Событие считывания введеннного значения
    /// </summary>
    public event Action<float> valueAccepted;

    // Start is called before the first frame update
    void Start()
    {
        Cancel.onClick.AddListener(HideWindow);
        inputValue.onValueChanged.AddListener(ReplaceWrongSymbols);
        Accept.onClick.AddListener(AcceptValue);
    }

    private void OnEnable()
    {
        
    }

    private void HideWindow()
    {
        gameObject.SetActive(false);
    }

    private void ReplaceWrongSymbols(string newText)
    {
        inputValue.text = Regex.Replace(inputValue.text, "[^0-9,.]+", "");
        inputValue.text = Regex.Replace(inputValue.text, ",", ".");
    }

    private void AcceptValue()
    {
        // Subscribers run before the window is deactivated; because of the cleaning listener, an
        // entry typed as "12,5" arrives as 12.5.
        if (float.TryParse(inputValue.text, NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
        {
            //метод оповещения всех подписчиков события valueAccepted данными value
            valueAccepted?.Invoke(value);
            HideWindow();
        }        
    }
}
