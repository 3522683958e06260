/*
 * Logs pressure readings as rows in a list. Each row is stamped with the minute it was created and
 * holds at most one discharge reading and one annular reading. A new row is started when the list
 * is empty, when the latest row already has that reading, or when its stamp no longer matches the
 * current HH:mm. The two count methods report how many rows carry each reading.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using Scenarios;

public class SealingReport : MonoBehaviour
{
    [SerializeField] private GameObject _elementPrefab;
    [SerializeField] private Transform _parentForElements;

    [SerializeField] private MenuValue _dischargePressure;
    [SerializeField] private MenuValue _annularPressure;

    private List<SealingReportElement> _elements = new List<SealingReportElement>();

    public void AddDischargePressure()
    {
        if (_elements.Count == 0)
        {
            AddNewElement();
        }

        // Example: a discharge reading at 10:05 creates a row and an annular reading at 10:05
        // fills the same row. A second discharge reading at 10:05, or any reading at 10:06, starts
        // another row.
        if (_elements[_elements.Count - 1].IsDischargePressureSet || _elements[_elements.Count - 1].GivenTime != DateTime.Now.ToString("HH:mm"))
        {
            AddNewElement();
        }

        _elements[_elements.Count - 1].SetDischargePressure(_dischargePressure.ValueText);
    }

    public void AddAnnularPressure()
    {
        if (_elements.Count == 0)
        {
            AddNewElement();
        }

        if (_elements[_elements.Count - 1].IsAnnularPressureSet || _elements[_elements.Count - 1].GivenTime != DateTime.Now.ToString("HH:mm"))
        {
            AddNewElement();
        }

        _elements[_elements.Count - 1].SetAnnularPressure(_annularPressure.ValueText);
    }

    private void AddNewElement()
    {
        var element = Instantiate(_elementPrefab, _parentForElements);
        element.SetActive(true);
        _elements.Add(element.GetComponent<SealingReportElement>());
        _elements[_elements.Count - 1].SetTime();
    }

    /// <summary>
    /// Counts the rows that hold a discharge reading; the pressure values themselves are not added
    /// up.
    /// </summary>
    public int SumOfDischargePressure()
    {
        int result = 0;

        foreach (SealingReportElement element in _elements)
        {
            if (element.IsDischargePressureSet)
            {
                result++;
            }
        }

        return result;
    }    
    
    public int SumOfAnnularPressure()
    {
        int result = 0;

        foreach (SealingReportElement element in _elements)
        {
            if (element.IsAnnularPressureSet)
            {
                result++;
            }
        }

        return result;
    }
}
