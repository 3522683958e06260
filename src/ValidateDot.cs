using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Input filter for decimal fields: typed commas become dots, minus signs are dropped, and an empty
/// field is set to 0 when editing ends.
/// </summary>
public class ValidateDot : MonoBehaviour
{
    private InputField _thisInput;
    
    /// <summary>
    /// Relies on Start having cached the InputField.
    /// </summary>
    public void OnEndEdit()
    {
        if (_thisInput.text == string.Empty)
        {
            _thisInput.text = 0.ToString();
        }
    }

    char OnValidate(char charToValidate)
    {
        if (charToValidate == ',')
        {
            charToValidate = '.';
        }

        // Returning '\0' from onValidateInput makes the InputField reject the character.
        if (charToValidate == '-')
        {
            charToValidate = '\0';
        }

        return charToValidate;
    }

    private void Start()
    {
        _thisInput = GetComponent<InputField>();
        _thisInput.onValidateInput += delegate (string input, int charIndex, char addedChar) { return OnValidate(addedChar); };
    }
}
