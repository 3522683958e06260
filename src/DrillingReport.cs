/*
 * Keeps a drilling log as rows created from a prefab, each stamped with a time when it is created.
 * Each Add method writes the current text of one menu value into the last row. A new row is
 * started when there are no rows, when that column of the last row is already filled, or when the
 * row's time string differs from the current HH:mm. The Sum methods count the rows that have each
 * column filled; DrillingCheckList scores logging from these counts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DrillingReport : MonoBehaviour
{
    [SerializeField]
    private GameObject _elementPrefab;

    [SerializeField]
    private Transform _parentForElements;

    [SerializeField]
    private MenuValue _gasContent;

    [SerializeField]
    private MenuValue _mechanicalSpeed;

    [SerializeField]
    private MenuValue _fluidLevel;

    [SerializeField]
    private MenuValue _fluidSpeed;

    /// <summary>
    /// Rows in creation order. Only the last row is ever written to.
    /// </summary>
    private List<DrillingReportElement> _elements = new List<DrillingReportElement>();

    public void AddGasContent()
    {
        if (_elements.Count == 0)
        {
            AddNewElement();
        }

        // For example, a gas reading at 10:15 fills a row; a second gas reading in the same minute
        // starts a new row, a speed reading in that minute fills the existing row, and any reading
        // at 10:16 starts a new row.
        if (_elements[_elements.Count - 1].IsGasContentSet || _elements[_elements.Count - 1].GivenTime != DateTime.Now.ToString("HH:mm"))
        {
            AddNewElement();
        }

        _elements[_elements.Count - 1].SetGasContent(_gasContent.ValueText);
    }

    public void AddMechanicalSpeed()
    {
        if (_elements.Count == 0)
        {
            AddNewElement();
        }

        if (_elements[_elements.Count - 1].IsMechanicalSpeedSet || _elements[_elements.Count - 1].GivenTime != DateTime.Now.ToString("HH:mm"))
        {
            AddNewElement();
        }

        _elements[_elements.Count - 1].SetMechanicalSpeed(_mechanicalSpeed.ValueText);
    }

    public void AddFluidLevel()
    {
        if (_elements.Count == 0)
        {
            AddNewElement();
        }

        if (_elements[_elements.Count - 1].IsFluidLevelSet || _elements[_elements.Count - 1].GivenTime != DateTime.Now.ToString("HH:mm"))
        {
            AddNewElement();
        }

        _elements[_elements.Count - 1].SetFluidLevel(_fluidLevel.ValueText);
    }

    public void AddFluidSpeed()
    {
        if (_elements.Count == 0)
        {
            AddNewElement();
        }

        if (_elements[_elements.Count - 1].IsFluidSpeedSet || _elements[_elements.Count - 1].GivenTime != DateTime.Now.ToString("HH:mm"))
        {
            AddNewElement();
        }

        _elements[_elements.Count - 1].SetFluidSpeed(_fluidSpeed.ValueText);
    }

    /// <summary>
    /// The prefab must carry a DrillingReportElement. The new row is activated, appended and
    /// time-stamped before any value is written to it.
    /// </summary>
    private void AddNewElement()
    {
        var go = Instantiate(_elementPrefab, _parentForElements);

        go.SetActive(true);

        _elements.Add(go.GetComponent<DrillingReportElement>());

        _elements[_elements.Count - 1].SetTime();
    }

    /// <summary>
    /// Counts rows, not readings, so a column filled in 5 rows gives 5.
    /// </summary>
    public int SumOfGasContent()
    {
        int res = 0;

        foreach (var el in _elements)
        {
            if (el.IsGasContentSet)
            {
                res++;
            }
        }

        return res;
    }

    public int SumOfMechSpeed()
    {
        int res = 0;

        foreach (var el in _elements)
        {
            if (el.IsMechanicalSpeedSet)
            {
                res++;
            }
        }

        return res;
    }

    public int SumOfFluidLevel()
    {
        int res = 0;

        foreach (var el in _elements)
        {
            if (el.IsFluidLevelSet)
            {
                res++;
            }
        }

        return res;
    }

    public int SumOfFluidSpeed()
    {
        int res = 0;

        foreach (var el in _elements)
        {
            if (el.IsFluidSpeedSet)
            {
                res++;
            }
        }

        return res;
    }
}
