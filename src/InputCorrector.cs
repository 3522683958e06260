/*
 * Cleans the InputField on the same object every time it changes: characters other than digits,
 * commas and dots are removed, then commas become dots, so "1,5a" becomes "1.5".
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class InputCorrector : MonoBehaviour
{
    private InputField inputValue;

    void Start()
    {
        inputValue = GetComponent<InputField>();
        inputValue.onValueChanged.AddListener(ReplaceWrongSymbols);
    }

    private void ReplaceWrongSymbols(string newText)
    {
        inputValue.text = Regex.Replace(inputValue.text, "[^0-9,.]+", "");
        inputValue.text = Regex.Replace(inputValue.text, ",", ".");
    }
}
