/*
 * Plots pipe and annular pressure from two analog sensors as two line series against the step
 * number, flooring each reading to a whole number. Both series are thinned the same way: a point
 * is added only when the value changes, otherwise the last point slides forward, so a constant
 * pressure draws as one two-point flat segment. Init must run once before AddPoint; it binds
 * series 0 to pipe pressure and series 1 to annular pressure.
 */
using Scenarios;
using UnityEngine;
using XCharts.Runtime;

public class ManometerPressuresChart : MonoBehaviour
{
    [SerializeField] private LineChart _lineChart;
    [SerializeField] private PressureSensorAnalog _pipePressure;
    [SerializeField] private PressureSensorAnalog _annularPressure;

    private Serie _seriePipePressure;
    private Serie _serieAnnularPressure;
    private XAxis _xAxis;

    public void SaveAsImage(string path)
    {
        _lineChart.SaveAsImage("png", path);
    }

    public void Init()
    {
        _seriePipePressure = _lineChart.series[0];
        _serieAnnularPressure = _lineChart.series[1];
        _xAxis = _lineChart.GetChartComponent<XAxis>(0);
        AddPoint(0);
    }

    public void AddPoint(int numberOfStep)
    {
        // Steps 0 and 1 always add points, so both series have the two points the lookbacks need.
        if (numberOfStep < 2)
        {
            // FloorToInt rounds down: 12.9 is stored as 12, and -0.5 as -1.
            _seriePipePressure.AddXYData(numberOfStep, Mathf.FloorToInt(_pipePressure.CurrentValue));
            _serieAnnularPressure.AddXYData(numberOfStep, Mathf.FloorToInt(_annularPressure.CurrentValue));
            return;
        }
        if (Mathf.RoundToInt((float)_seriePipePressure.data[_seriePipePressure.dataCount - 1].data[1]) != Mathf.FloorToInt(_pipePressure.CurrentValue)) //если давление не равно предыдущему
        {
            _seriePipePressure.AddXYData(numberOfStep, Mathf.FloorToInt(_pipePressure.CurrentValue));
        }
        else if (Mathf.RoundToInt((float)_seriePipePressure.data[_seriePipePressure.dataCount - 2].data[1]) != Mathf.FloorToInt(_pipePressure.CurrentValue)) //если давление не равно давлению двух точек назад
        {
            _seriePipePressure.AddXYData(numberOfStep, Mathf.FloorToInt(_pipePressure.CurrentValue));
        }
        else //если вдруг давление равно последним двум точкам
        {
            // Example: 12 is stored at steps 5 and 6; a reading of 12.7 at step 7 floors to 12 and
            // matches both, so the point at x=6 moves to x=7.
            _seriePipePressure.data[_seriePipePressure.dataCount - 1].data[0] = numberOfStep;
        }
        //-------------------------
        if (Mathf.RoundToInt((float)_serieAnnularPressure.data[_serieAnnularPressure.dataCount - 1].data[1]) != Mathf.FloorToInt(_annularPressure.CurrentValue)) //если давление не равно предыдущему
        {
            _serieAnnularPressure.AddXYData(numberOfStep, Mathf.FloorToInt(_annularPressure.CurrentValue));
        }
        else if (Mathf.RoundToInt((float)_serieAnnularPressure.data[_serieAnnularPressure.dataCount - 2].data[1]) != Mathf.FloorToInt(_annularPressure.CurrentValue)) //если давление не равно давлению двух точек назад
        {
            _serieAnnularPressure.AddXYData(numberOfStep, Mathf.FloorToInt(_annularPressure.CurrentValue));
        }
        else //если вдруг давление равно последним двум точкам
        {
            _serieAnnularPressure.data[_serieAnnularPressure.dataCount - 1].data[0] = numberOfStep;
        }

        // Unlike the other charts, this one floors: step 39 gives an interval of 1, step 40 gives
        // 2, and before step 20 the interval is 0.
        _xAxis.interval = Mathf.FloorToInt(numberOfStep / 20.0f);
    }
}
