/*
 * Fills every listed field once, when the component starts, with the current local date in
 * dd.MM.yyyy form.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DateSetter : MonoBehaviour
{
    [SerializeField] private List<InputField> _dateFields;

    private void Start()
    {
        foreach (var item in _dateFields)
        {
            item.text = DateTime.Now.ToString("dd.MM.yyyy");
        }
    }
}
