/*
 * Switches the buttons of every listed preventer on or off, but only in exam mode and before
 * drilling starts; otherwise both calls return at once.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;


public class AirClass: MonoBehaviour
{
    [SerializeField] private List<PreventerState> _preventers;
    [SerializeField] private bool _isExam;
    public bool IsDrillingStart { get; set; }
    public void Awake()
    {
        IsDrillingStart = false;
    }
    public void SetExamMode(bool value)
    {
        _isExam = value;
    }
    public void EnablePreventers()
    {
        if (!_isExam || IsDrillingStart) return;
        foreach (var item in _preventers)
            item.EnableButtons();
    }

    public void DisablePreventers()
    {
        if (!_isExam || IsDrillingStart) return;
        foreach (var item in _preventers)
            item.DisableButtons();
    }

    public void RemoveGluh()
    {
        // Removes the third preventer, so later entries shift down one place; it throws if fewer
        // than three remain.
        _preventers.RemoveAt(2);
    }
}
