/*
 * Captures each chart to a PNG in a charts subfolder, then hands off to the kill-sheet capture in
 * the same base folder. The exit button is locked at start. Without a learning-system report, the
 * hand-off happens right after the loop with an empty result. With one, each chart is uploaded in
 * its own coroutine and labelled by its list position, and the hand-off happens when the upload of
 * the chart at index 5 ends, carrying the accumulated result text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class TestScreen : MonoBehaviour
{
    [SerializeField] private Camera _screenCamera;
    [SerializeField] private RenderTexture _renderTexture;
    [SerializeField] private List<GameObject> _charts;
    [SerializeField] private Button _buttonExit;
    [SerializeField] private ScreenDampingList _screenDampingList;
    [SerializeField] private ReporterToLMS _reporterToLms;
    [SerializeField] private string _uploadAddress = "https://uploads.example/mimg/";
    private string _pathToSave;
    private string _result;
    /// <summary>
    /// The unmodified base path, kept so the kill sheet is saved beside the charts folder rather
    /// than inside it.
    /// </summary>
    private string originalPath;
    void Start()
    {

    }

    public void TakeScreen(string path, string result = "")
    {
        _pathToSave = path;
        _pathToSave += @"/Графики";
        _result = result;
        originalPath = path;

        if (!Directory.Exists(_pathToSave))
        {
            Directory.CreateDirectory(_pathToSave);
        }

        _buttonExit.interactable = false;

        StartCoroutine(TakeScreenCoroutine());
    }

    IEnumerator TakeScreenCoroutine()
    {
        // Header line that upload outcomes are appended after.
        _result += System.Environment.NewLine + "Графики:" + System.Environment.NewLine;

        foreach (var chart in _charts)
        {
            chart.SetActive(true);
            // About 1.25 real seconds at any nonzero time scale, since WaitForSeconds counts
            // scaled time, then end of frame so the chart is fully drawn before rendering.
            yield return new WaitForSeconds(1.25f * Time.timeScale);
            yield return new WaitForEndOfFrame();
            _screenCamera.Render();
            Texture2D tex = new Texture2D(_renderTexture.width, _renderTexture.height, TextureFormat.RGB24, false, false);
            RenderTexture currentActiveRT = RenderTexture.active;
            RenderTexture.active = _renderTexture;
            tex.ReadPixels(new Rect(0, 0, _renderTexture.width, _renderTexture.height), 0, 0);
            tex.Apply();
            RenderTexture.active = currentActiveRT;

            // The local file name comes from the chart object's name, so charts with the same name
            // overwrite each other's file.
            string path = _pathToSave + "/" + chart.name + ".png";
            File.WriteAllBytes(path, tex.EncodeToPNG());

            if (_reporterToLms.IsReportNeeded)
            {
                string randomPart = "_" + UnityEngine.Random.Range(11111, 99999).ToString() + "_";
                path = "GRPH_" + chart.name + randomPart + (DateTime.Now).ToString("yyyyMMdd_HHmmss") + ".png";
                // The label is chosen by position in the list: indices 0 to 5 map in order to
                // fixed chart titles, and any other index gets an empty label.
                int chartIndex = _charts.IndexOf(chart);
                string chartTitle = "";
                bool isLast = false;
                if (chartIndex == 0)
                {
                    chartTitle = "График степеней открытия дросселей: ";
                }
                else if (chartIndex == 1)
                {
                    chartTitle = "График уровня бурового раствора в приемной ёмкости: ";
                }
                else if (chartIndex == 2)
                {
                    chartTitle = "График скоростей насосов: ";
                }
                else if (chartIndex == 3)
                {
                    chartTitle = "График давления в трубах и КП: ";
                }
                else if (chartIndex == 4)
                {
                    chartTitle = "График пластового и забойного давления: ";
                }
                else if (chartIndex == 5)
                {
                    chartTitle = "График давления гидрорзрыва и давления на слабый пласт: ";
                    // Only index 5 marks the end of the chain that triggers the kill-sheet
                    // capture.
                    isLast = true;
                }

                StartCoroutine(ToServer(path, tex.EncodeToPNG(), chartTitle, isLast)); 
            }

            chart.SetActive(false);
        }
        if (!_reporterToLms.IsReportNeeded)
        {
            _screenDampingList.TakeScreen(originalPath);
        }
    }

    private IEnumerator ToServer(string fileName, byte[] data, string nameOfGraph, bool isLast)
    {
        WWWForm form = new WWWForm();
        form.AddBinaryData("myimage", data, fileName, "application/octet-stream");
        form.AddField("name", fileName);
        WWW request = new WWW(_uploadAddress, form);
        yield return request;
        if (request.error != null)
        {
            // On failure, the label and an error note are appended and no report entry is made;
            // the hand-off below still runs.
            _result += nameOfGraph + " Произошла ошибка при отправке графика..." + Environment.NewLine;
        }
        else
        {
            string AddressImg = _uploadAddress + fileName;
            _result += nameOfGraph + AddressImg + Environment.NewLine;
            if (_reporterToLms.IsReportNeeded)
            {
                var timeStamp = System.DateTime.Now.ToString(@"yyyy-MM-dd\ HH:mm:ss\ ");
                var reportStep = new ReportStorageStepClass() { guid_id = Guid.NewGuid().ToString(), definition_description = nameOfGraph + " " + AddressImg, datatime_real = timeStamp, datatime_simulation = timeStamp, type = "Graph", completed = 1, passed = 1, categoty = "" };
                _reporterToLms.AddDataToReport(reportStep);
            }
        }
        request.Dispose();
        if (isLast)
        {
            // Passes the accumulated text on, so the kill-sheet uploads append to the same result.
            _screenDampingList.TakeScreen(originalPath, _result);
        }
    }
}
