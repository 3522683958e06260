/*
 * Enables the pump buttons only while both input fields are editable. If either field is
 * read-only, every pump button is made non-interactable.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;


public class ChoosePump : MonoBehaviour
{
    [SerializeField] private List<Button> _pumpButtons;
    [SerializeField] private InputField _input1;
    [SerializeField] private InputField _input2;   
    
       
    public void ActivateChoosing()
    {
        if (_input1.readOnly || _input2.readOnly)
            foreach (var item in _pumpButtons)
                item.interactable = false;
        else
            foreach (var item in _pumpButtons)
                item.interactable = true;
    }
}
