/*
 * Drives the six exam charts together. InitAllCharts binds each chart to its series and plots step
 * 0. AddDataToCharts then passes the same step number to every chart, so their x values line up.
 * Init must run before the first AddDataToCharts, because each chart reads the series it caches
 * there. SaveChartsAsImage writes only the throttle and liquid level charts into a desktop folder,
 * creating the folder when needed.
 */
using Scenarios;
using UnityEngine;
using XCharts.Runtime;

public class ChartsController : MonoBehaviour
{
    [SerializeField] private ThrottlesChart _throttlesChart;
    [SerializeField] private LiquidLevelChart _liquidLevelChart;
    [SerializeField] private PumpsChart _pumpsChart;
    [SerializeField] private ManometerPressuresChart _manometerPressuresChart;
    [SerializeField] private PlastPressureChart _plastPressureChart;
    [SerializeField] private WeakPlastPressureChart _weakPlastPressureChart;

    public void AddDataToCharts(int countOfSteps)
    {
        _throttlesChart.AddPoint(countOfSteps);
        _liquidLevelChart.AddPoint(countOfSteps);
        _pumpsChart.AddPoint(countOfSteps);
        _manometerPressuresChart.AddPoint(countOfSteps);
        _plastPressureChart.AddPoint(countOfSteps);
        _weakPlastPressureChart.AddPoint(countOfSteps);
    }

    public void InitAllCharts()
    {
        _throttlesChart.Init();
        _liquidLevelChart.Init();
        _pumpsChart.Init();
        _manometerPressuresChart.Init();
        _plastPressureChart.Init();
        _weakPlastPressureChart.Init();
    }

    public void SaveChartsAsImage()
    {
        string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
        path += "/SavedImage";
        // An existing folder is reused, and each chart saves its PNG into it.
        if (!System.IO.Directory.Exists(path))
        {
            System.IO.Directory.CreateDirectory(path);
        }
        _throttlesChart.SaveAsImage(path);
        _liquidLevelChart.SaveAsImage(path);
    }
}
