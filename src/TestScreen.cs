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

        foreach (var i in _charts)
        {
            i.SetActive(true);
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

            string path = "";
            // The local file name comes from the chart object's name, so charts with the same name
            // overwrite each other's file.
            path = _pathToSave + "/" + i.name + ".png";
            File.WriteAllBytes(path, tex.EncodeToPNG());

            if (_reporterToLms.IsReportNeeded)
            {
                string tmp = "_" + UnityEngine.Random.Range(11111, 99999).ToString() + "_";
                path = "GRPH_" + i.name + tmp + (DateTime.Now).ToString("yyyyMMdd_HHmmss") + ".png";
                // The label is chosen by position in the list: indices 0 to 5 map in order to
                // fixed chart titles, and any other index gets an empty label.
                int k = _charts.IndexOf(i);
                string name = "";
                bool isLast = false;
                if (k == 0)
                {
                    name = "График степеней открытия дросселей: ";
                }
                else if (k == 1)
                {
                    name = "График уровня бурового раствора в приемной ёмкости: ";
                }
                else if (k == 2)
                {
                    name = "График скоростей насосов: ";
                }
                else if (k == 3)
                {
                    name = "График давления в трубах и КП: ";
                }
                else if (k == 4)
                {
                    name = "График пластового и забойного давления: ";
                }
                else if (k == 5)
                {
                    name = "График давления гидрорзрыва и давления на слабый пласт: ";
                    // Only index 5 marks the end of the chain that triggers the kill-sheet
                    // capture.
                    isLast = true;
                }

                StartCoroutine(ToServer(path, tex.EncodeToPNG(), name, isLast)); 
            }

            i.SetActive(false);
        }
        if (!_reporterToLms.IsReportNeeded)
        {
            _screenDampingList.TakeScreen(originalPath);
        }
    }

    private IEnumerator ToServer(string fileName, byte[] data, string nameOfGraph, bool isLast)
    {
        string filename1 = fileName;
        byte[] myData = data;
        WWWForm form = new WWWForm();
        form.AddBinaryData("myimage", myData, filename1, "application/octet-stream");
        form.AddField("name", filename1);
        WWW w = new WWW(_uploadAddress, form);
        yield return w;
        if (w.error != null)
        {
            // On failure, the label and an error note are appended and no report entry is made;
            // the hand-off below still runs.
            _result += nameOfGraph + " Произошла ошибка при отправке графика..." + Environment.NewLine;
        }
        else
        {
            string AddressImg = _uploadAddress + filename1;
            _result += nameOfGraph + AddressImg + Environment.NewLine;
            if (_reporterToLms.IsReportNeeded)
            {
                var dt = System.DateTime.Now;
                var dts = dt.ToString(@"yyyy-MM-dd\ HH:mm:ss\ ");
                var itm = new ReportStorageStepClass() { guid_id = Guid.NewGuid().ToString(), definition_description = nameOfGraph + " " + AddressImg, datatime_real = dts, datatime_simulation = dts, type = "Graph", completed = 1, passed = 1, categoty = "" };
                _reporterToLms.AddDataToReport(itm);
            }
        }
        w.Dispose();
        if (isLast)
        {
            // Passes the accumulated text on, so the kill-sheet uploads append to the same result.
            _screenDampingList.TakeScreen(originalPath, _result);
        }
    }
}
