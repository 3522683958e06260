/*
 * Edits the fluid density. On enable the field shows the current value to two decimals, and Accept
 * pushes a parsed entry, ignoring text that does not parse.
 */
using UnityEngine;
using UnityEngine.UI;

public class SolutionDensity : MonoBehaviour
{
    [SerializeField] private InputField _input;
    [SerializeField] private MenuValue _menuValue;

    public void Accept()
    {
        float value = 0;
        if (float.TryParse(_input.text, out value))
        {
            _menuValue.OnValueChanged(value);
        }
    }

    private void OnEnable()
    {
        _input.text = _menuValue.Value.ToString("0.##");
    }
}
