/*
 * Plots the liquid level, parsed from a menu value's text, against the step number. Flat runs are
 * extended instead of getting a point for every step. The y axis grows to fit the highest level
 * seen, and the x label interval grows with the step count. Init must run once before AddPoint.
 */
using System;
using Scenarios;
using UnityEngine;
using XCharts.Runtime;

public class LiquidLevelChart : MonoBehaviour
{
    [SerializeField] private LineChart _lineChart;
    [SerializeField] private MenuValue _liquidLevel;

    private Serie _serieLiquidLevel;
    private XAxis _xAxis;
    private YAxis _yAxis;

    public void SaveAsImage(string path)
    {
        _lineChart.SaveAsImage("png", path);
    }

    public void Init()
    {
        _serieLiquidLevel = _lineChart.series[0];

        _xAxis = _lineChart.GetChartComponent<XAxis>(0);
        _yAxis = _lineChart.GetChartComponent<YAxis>(0);
        AddPoint(0);
    }

    public void AddPoint(int numberOfStep)
    {
        // The first two steps always add a point, so the lookbacks at count-1 and count-2 below
        // have data.
        if (numberOfStep < 2)
        {
            // float.Parse uses the current culture, so the menu text must use that culture's
            // decimal separator.
            _serieLiquidLevel.AddXYData(numberOfStep, Math.Round(float.Parse(_liquidLevel.ValueText),1));
            return;
        }
        if (Math.Abs((float)_serieLiquidLevel.data[_serieLiquidLevel.dataCount - 1].data[1] - float.Parse(_liquidLevel.ValueText)) > 0.01) //если уровень жидкости не равен предыдущему
        {
            _serieLiquidLevel.AddXYData(numberOfStep, Math.Round(float.Parse(_liquidLevel.ValueText), 1));
        }
        else if (Math.Abs((float)_serieLiquidLevel.data[_serieLiquidLevel.dataCount - 2].data[1] - float.Parse(_liquidLevel.ValueText)) > 0.01) //если уровень жидкости не равен уровню двух точек назад
        {
            _serieLiquidLevel.AddXYData(numberOfStep, Math.Round(float.Parse(_liquidLevel.ValueText), 1));
        }
        else //если уровень жидкости равен последним двум точкам
        {
            // Example: levels 5.0 at steps 2 and 3, and 5.0 again at step 4, match both points, so
            // the point at x=3 moves to x=4 and the flat segment stays two points long.
            _serieLiquidLevel.data[_serieLiquidLevel.dataCount - 1].data[0] = numberOfStep;
        }

        // Example: level 37.46 rounds to 37.5 and ceils to 38; if that exceeds the current max,
        // the max becomes 38 and the interval becomes ceil(38/12)=4. The axis only grows and never
        // shrinks.
        int max = Mathf.CeilToInt((float)Math.Round(float.Parse(_liquidLevel.ValueText), 1));
        if (_yAxis.max < max)
        {
            _yAxis.max = max;
            _yAxis.interval = Mathf.CeilToInt(max / 12.0f);
        }

        // Example: step 100 gives an interval of 5, while early steps such as 5 give 0.
        _xAxis.interval = Mathf.RoundToInt(numberOfStep / 20.0f);
    }
}
