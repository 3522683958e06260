/*
 * Plots the speeds of two pumps as two line series against the step number: series 0 for the first
 * pump and series 1 for the second. Each call adds a point only when the rounded speed differs
 * from the last point or the one before it. Otherwise the last point moves to the current step, so
 * a constant speed stays a two-point flat line. Init must run once first to bind the series and
 * plot step 0.
 */
using Scenarios;
using UnityEngine;
using XCharts.Runtime;

public class PumpsChart : MonoBehaviour
{
    [SerializeField] private LineChart _lineChart;
    [SerializeField] private PumpMM _pump1;
    [SerializeField] private PumpMM _pump2;

    private Serie _seriePump1;
    private Serie _seriePump2;
    private XAxis _xAxis;

    public void SaveAsImage(string path)
    {
        _lineChart.SaveAsImage("png", path);
    }

    public void Init()
    {
        _seriePump1 = _lineChart.series[0];
        _seriePump2 = _lineChart.series[1];
        _xAxis = _lineChart.GetChartComponent<XAxis>(0);
        AddPoint(0);
    }

    public void AddPoint(int numberOfStep)
    {
        if (numberOfStep < 2)
        {
            _seriePump1.AddXYData(numberOfStep, _pump1.Speed);
            _seriePump2.AddXYData(numberOfStep, _pump2.Speed);
            return;
        }

        //если скорость насоса не равна предыдущей
        if (Mathf.RoundToInt((float)_seriePump1.data[_seriePump1.dataCount - 1].data[1]) != _pump1.Speed)
        {
            _seriePump1.AddXYData(numberOfStep, _pump1.Speed);
        }
        //если скорость насоса не равна скорости двух точек назад
        else if (Mathf.RoundToInt((float)_seriePump1.data[_seriePump1.dataCount - 2].data[1]) != _pump1.Speed)
        {
            _seriePump1.AddXYData(numberOfStep, _pump1.Speed);
        }
        //если вдруг скорость равна последним двум точкам
        else
        {
            // Example: 40 is stored at steps 10 and 11; a speed of 40 at step 12 matches both, so
            // the point at x=11 moves to x=12.
            _seriePump1.data[_seriePump1.dataCount - 1].data[0] = numberOfStep;
        }


        // The second pump's series follows the same rule independently of the first.
        if (Mathf.RoundToInt((float)_seriePump2.data[_seriePump2.dataCount - 1].data[1]) != _pump2.Speed)
        {
            _seriePump2.AddXYData(numberOfStep, _pump2.Speed);
        }
        //если скорость насоса не равна скорости двух точек назад
        else if (Mathf.RoundToInt((float)_seriePump2.data[_seriePump2.dataCount - 2].data[1]) != _pump2.Speed)
        {
            _seriePump2.AddXYData(numberOfStep, _pump2.Speed);
        }
        //если вдруг скорость равна последним двум точкам
        else
        {
            _seriePump2.data[_seriePump2.dataCount - 1].data[0] = numberOfStep;
        }

        // Example: step 100 gives an interval of 5, while early steps such as 5 give 0.
        _xAxis.interval = Mathf.RoundToInt(numberOfStep / 20.0f);
    }
}
