/*
 * Plots the rounded positions of two RadialController dials as two line series on an XCharts
 * LineChart, one point per exercise step, and can export the chart as a PNG. Init must run first:
 * it caches the first two series and the X axis, then records step 0. Each flat stretch of a
 * series is kept as just its two end points, and the last of these slides right as steps pass.
 */
using UnityEngine;
using XCharts.Runtime;

public class ThrottlesChart : MonoBehaviour
{
    [SerializeField] private LineChart _lineChart;
    [SerializeField] private RadialController _throttle1;
    [SerializeField] private RadialController _throttle2;
    private Serie _serieThrottle1;
    private Serie _serieThrottle2;
    private XAxis _xAxis;

    public void SaveAsImage(string path)
    {
        _lineChart.SaveAsImage("png", path);
    }

    /// <summary>
    /// Expects the chart to have at least two series; recording step 0 here makes the chart start
    /// with the dials' initial positions.
    /// </summary>
    public void Init()
    {
        _serieThrottle1 = _lineChart.series[0];
        _serieThrottle2 = _lineChart.series[1];
        _xAxis = _lineChart.GetChartComponent<XAxis>();

        AddPoint(0);
    }

    public void AddPoint(int numberOfStep)
    {
        // Steps 0 and 1 always add a point, so from step 2 on each series holds at least two
        // points and the lookups at dataCount - 2 stay in range; this relies on AddPoint being
        // called for step 1 before step 2.
        if (numberOfStep < 2)
        {
            _serieThrottle1.AddXYData(numberOfStep, Mathf.RoundToInt(_throttle1.currentValue));
            _serieThrottle2.AddXYData(numberOfStep, Mathf.RoundToInt(_throttle2.currentValue));
        }
        else
        {
            {
                // Example: values 40, 40, 40, 55, 55 at steps 0 to 4 give (0,40) and (1,40), then
                // step 2 moves the second point to (2,40), step 3 adds (3,55) and step 4 adds
                // (4,55); another 55 at step 5 would move that last point to (5,55).
                if (Mathf.RoundToInt((float)_serieThrottle1.data[_serieThrottle1.dataCount - 1].data[1]) != Mathf.RoundToInt(_throttle1.currentValue))
                {
                    _serieThrottle1.AddXYData(numberOfStep, Mathf.RoundToInt(_throttle1.currentValue));
                }
                else
                {
                    if (Mathf.RoundToInt((float)_serieThrottle1.data[_serieThrottle1.dataCount - 2].data[1]) != Mathf.RoundToInt(_throttle1.currentValue))
                    {
                        _serieThrottle1.AddXYData(numberOfStep, Mathf.RoundToInt(_throttle1.currentValue));
                    }
                    else
                    {
                        // Both of the last two points already hold the current value, so the end
                        // of the flat run moves to this step instead of a point being added.
                        _serieThrottle1.data[_serieThrottle1.dataCount - 1].data[0] = numberOfStep;
                    }
                }
            }
            {
                // The second dial follows the same rule independently, so the two series can end
                // up with different point counts.
                if (Mathf.RoundToInt((float)_serieThrottle2.data[_serieThrottle2.dataCount - 1].data[1]) != Mathf.RoundToInt(_throttle2.currentValue))
                {
                    _serieThrottle2.AddXYData(numberOfStep, Mathf.RoundToInt(_throttle2.currentValue));
                }
                else
                {
                    if (Mathf.RoundToInt((float)_serieThrottle2.data[_serieThrottle2.dataCount - 2].data[1]) != Mathf.RoundToInt(_throttle2.currentValue))
                    {
                        _serieThrottle2.AddXYData(numberOfStep, Mathf.RoundToInt(_throttle2.currentValue));
                    }
                    else
                    {
                        _serieThrottle2.data[_serieThrottle2.dataCount - 1].data[0] = numberOfStep;
                    }
                }
            }
        }
        // Aims at about twenty axis labels: step 100 gives an interval of 5, while steps below 10
        // give 0.
        _xAxis.interval = Mathf.RoundToInt(numberOfStep / 20f);
    }
}
