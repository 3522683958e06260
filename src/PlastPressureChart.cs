/*
 * Plots two pump-logic pressures against the step number, rounded to whole numbers. The second
 * series gets DownHolePressure and is thinned like the other charts, adding a point only when the
 * value changes. The first series gets PlastPressure and is sampled only once per hundred steps.
 * Init must run once first; it binds the series and plots step 0.
 */
using Scenarios;
using UnityEngine;
using XCharts.Runtime;

public class PlastPressureChart : MonoBehaviour
{
    [SerializeField] private LineChart _lineChart;
    [SerializeField] private PumpsLogicSupervisor _pumpsLogic;

    private Serie _seriePlastPressure;
    private Serie _serieDownHolePressure;
    private XAxis _xAxis;
    /// <summary>
    /// The number of hundred-step blocks already sampled for the first series; it starts at 0 and
    /// nothing here resets it.
    /// </summary>
    private int _countSteps;

    public void SaveAsImage(string path)
    {
        _lineChart.SaveAsImage("png", path);
    }

    public void Init()
    {
        _seriePlastPressure = _lineChart.series[0];
        _serieDownHolePressure = _lineChart.series[1];
        _xAxis = _lineChart.GetChartComponent<XAxis>(0);
        AddPoint(0);
    }

    public void AddPoint(int numberOfStep)
    {
        // Steps 0 and 1 always add points, so the second series has the two points its lookbacks
        // need.
        if (numberOfStep < 2)
        {
            _seriePlastPressure.AddXYData(numberOfStep, Mathf.RoundToInt(_pumpsLogic.PlastPressure));
            _serieDownHolePressure.AddXYData(numberOfStep, Mathf.RoundToInt(_pumpsLogic.DownHolePressure));
            return;
        }

        //если давление на забое не равно предыдущему
        if (Mathf.RoundToInt((float)_serieDownHolePressure.data[_serieDownHolePressure.dataCount - 1].data[1]) != Mathf.RoundToInt(_pumpsLogic.DownHolePressure))
        {
            _serieDownHolePressure.AddXYData(numberOfStep, Mathf.RoundToInt(_pumpsLogic.DownHolePressure));
        }
        //если давление на забое не равно давлению двух точек назад
        else if (Mathf.RoundToInt((float)_serieDownHolePressure.data[_serieDownHolePressure.dataCount - 2].data[1]) != Mathf.RoundToInt(_pumpsLogic.DownHolePressure))
        {
            _serieDownHolePressure.AddXYData(numberOfStep, Mathf.RoundToInt(_pumpsLogic.DownHolePressure));
        }
        //если вдруг давление на забое равно последним двум точкам
        else
        {
            _serieDownHolePressure.data[_serieDownHolePressure.dataCount - 1].data[0] = numberOfStep;
        }

        //-------------------------------
        if (numberOfStep / 100 > _countSteps)
        {
            _seriePlastPressure.AddXYData(numberOfStep, Mathf.RoundToInt(_pumpsLogic.PlastPressure));
            _countSteps++;
        }
        else
            _seriePlastPressure.data[_seriePlastPressure.dataCount - 1].data[0] = numberOfStep;

        _xAxis.interval = Mathf.RoundToInt(numberOfStep / 20.0f);
    }
}
