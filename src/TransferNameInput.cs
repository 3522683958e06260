/*
 * When OnEndEditName is called, copies the given name into every listed InputField and overwrites
 * their text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TransferNameInput : MonoBehaviour
{
    [SerializeField] private List<InputField> _nameInputs;

    public void OnEndEditName(string newName)
    {
        foreach (var item in _nameInputs)
        {
            item.text = newName;
        }
    }
}
