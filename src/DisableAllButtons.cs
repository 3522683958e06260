/*
 * Locks a set of controls in one call: every listed Unity button becomes non-interactable, and
 * every listed NewButtonUI is disabled through SetEnabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DisableAllButtons : MonoBehaviour
{
    [SerializeField] private List<Button> _buttons;
    [SerializeField] private List<NewButtonUI> _newButtonsUi;

    public void DisableButtons()
    {
        for (int i = 0; i < _buttons.Count; i++)
        {
            _buttons[i].interactable = false;
        }

        for (int i = 0; i < _newButtonsUi.Count; i++)
        {
            _newButtonsUi[i].SetEnabled(false);
        }
    }
}
