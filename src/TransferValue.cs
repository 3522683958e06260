/*
 * Copies the text of the InputField on this object into _otherInput on every change. Only the copy
 * is cleaned: characters other than digits, commas and dots are dropped, and commas become dots.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class TransferValue : MonoBehaviour
{
    [SerializeField] private InputField _otherInput;
    private InputField _thisInput;

    void Start()
    {
        _thisInput = GetComponent<InputField>();
        _thisInput.onValueChanged.AddListener(TranserValue);
    }

    private void TranserValue(string newText)
    {
        _otherInput.text = _thisInput.text;
        _otherInput.text = Regex.Replace(_otherInput.text, "[^0-9,.]+", "");
        _otherInput.text = Regex.Replace(_otherInput.text, ",", ".");
    }
}
