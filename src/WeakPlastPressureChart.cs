/*
 * Plots two pressures read from PumpsLogicSupervisor on an XCharts LineChart, with one AddPoint
 * call per exercise step, and can export the chart as a PNG. Init caches the two series and the X
 * axis and records step 0; steps 0 and 1 always add to both series. The second series keeps only
 * the ends of flat runs. The first series gets a new point once per hundred steps and otherwise
 * drags its last point along.
 */
using UnityEngine;
using XCharts.Runtime;

public class WeakPlastPressureChart : MonoBehaviour
{
    [SerializeField] private LineChart _lineChart;
    [SerializeField] private PumpsLogicSupervisor _pumpsLogic;
    private Serie _serieHydroFracturing;
    private Serie _serieWeakPlast;
    private XAxis _xAxis;

    private int _countSteps = 0;

    public void SaveAsImage(string path)
    {
        _lineChart.SaveAsImage("png", path);
    }

    public void Init()
    {
        _serieHydroFracturing = _lineChart.series[0];
        _serieWeakPlast = _lineChart.series[1];
        _xAxis = _lineChart.GetChartComponent<XAxis>();

        AddPoint(0);
    }

    public void AddPoint(int numberOfStep)
    {
        if (numberOfStep < 2)
        {
            _serieHydroFracturing.AddXYData(numberOfStep, Mathf.RoundToInt(_pumpsLogic.HydroFracturingPressure));
            _serieWeakPlast.AddXYData(numberOfStep, Mathf.RoundToInt(_pumpsLogic.WeakPlastPressure));
        }
        else
        {
            {
                // Same compression as for the dials: a value that differs from either of the last
                // two points adds a point; otherwise the last point moves to this step.
                if (Mathf.RoundToInt((float)_serieWeakPlast.data[_serieWeakPlast.dataCount - 1].data[1]) != Mathf.RoundToInt(_pumpsLogic.WeakPlastPressure))
                {
                    _serieWeakPlast.AddXYData(numberOfStep, Mathf.RoundToInt(_pumpsLogic.WeakPlastPressure));
                }
                else
                {
                    if (Mathf.RoundToInt((float)_serieWeakPlast.data[_serieWeakPlast.dataCount - 2].data[1]) != Mathf.RoundToInt(_pumpsLogic.WeakPlastPressure))
                    {
                        _serieWeakPlast.AddXYData(numberOfStep, Mathf.RoundToInt(_pumpsLogic.WeakPlastPressure));
                    }
                    else
                    {
                        _serieWeakPlast.data[_serieWeakPlast.dataCount - 1].data[0] = numberOfStep;
                    }
                }
            }
            {
                // _countSteps counts the points added here. Example: steps 2 to 99 give 0, so the
                // step-1 point slides to x = 99; step 100 gives 1 > 0 and adds a point; steps 101
                // to 199 move that point again.
                if (numberOfStep / 100 > _countSteps)
                {
                    _serieHydroFracturing.AddXYData(numberOfStep, Mathf.RoundToInt(_pumpsLogic.HydroFracturingPressure));
                    _countSteps++;
                }
                else
                {
                    _serieHydroFracturing.data[_serieHydroFracturing.dataCount - 1].data[0] = numberOfStep;
                }
            }
        }
        _xAxis.interval = Mathf.RoundToInt(numberOfStep / 20f);
    }
}
