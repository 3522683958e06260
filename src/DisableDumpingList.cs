/*
 * Makes every listed input field read-only, so entered values stay visible but can no longer be
 * edited.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DisableDumpingList : MonoBehaviour
{
    [SerializeField] private List<InputField> _inputFields;

    public void DisableInputs() 
    {
        foreach(var inputField in _inputFields)
        {
            inputField.readOnly = true;
        }
    }
}
