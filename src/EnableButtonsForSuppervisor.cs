/*
 * Unlocks a fixed set of controls in one call: every listed Button becomes interactable, and every
 * NewButtonUI gets SetEnabled(true). Nothing here locks them again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EnableButtonsForSuppervisor : MonoBehaviour
{
    [SerializeField] private List<Button> _buttons;
    [SerializeField] private List<NewButtonUI> _buttonsUI;

    public void EnableButtons()
    {
        foreach (var button in _buttons)
        {
            button.interactable = true;
        }
        foreach (var buttonUI in _buttonsUI)
        {
            buttonUI.SetEnabled(true);
        }
    }
}
