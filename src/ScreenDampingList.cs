/*
 * Captures each kill-sheet page to a PNG under a subfolder of the given path. When a
 * learning-system report is needed, it also uploads each page and adds a report entry with its
 * address. Pages are shown one at a time, rendered through a dedicated camera into a render
 * texture, and read back. The exit buttons are re-enabled after the capture loop when no report is
 * needed, or otherwise when every page's upload has ended, which also sends the report.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Scenarios;
using System;

public class ScreenDampingList : MonoBehaviour
{
    [SerializeField] private Camera _screenCamera;
    [SerializeField] private RenderTexture _renderTexture;
    [SerializeField] private GameObject _dampingList;
    [SerializeField] private List<GameObject> _pages;
    [SerializeField] private Button _buttonExit;
    [SerializeField] private Button _buttonExit2;
    [SerializeField] private Report _report;
    [SerializeField] private ReporterToLMS _reporterToLms;
    [SerializeField] private string _uploadAddress = "https://uploads.example/mimg/";
    private string _pathToSave;
    private string _result;
    private int _uploadsEnded;

    /// <summary>
    /// result seeds the text that upload outcomes are appended to; the chart capture passes its own
    /// results here.
    /// </summary>
    public void TakeScreen(string path, string result = "")
    {
        _pathToSave = path;
        // Pages go into a kill-sheet folder that is created if absent; CreateDirectory also
        // creates any missing parent folders.
        _pathToSave += @"/Лист глушения";
        _result = result;
        _uploadsEnded = 0;

        if (!Directory.Exists(_pathToSave))
        {
            Directory.CreateDirectory(_pathToSave);
        }

        _dampingList.SetActive(true);

        StartCoroutine(TakeScreenCoroutine());
    }

    IEnumerator TakeScreenCoroutine()
    {
        int pageNumber = 1;
        foreach (var page in _pages)
        {
            page.SetActive(true);
            // WaitForSeconds counts scaled time, so multiplying by timeScale gives about 1.25 real
            // seconds at any nonzero scale for the page to lay out. Waiting for end of frame then
            // lets UI drawing finish before rendering.
            yield return new WaitForSeconds(1.25f * Time.timeScale);
            yield return new WaitForEndOfFrame();
            _screenCamera.Render();
            Texture2D tex = new Texture2D(_renderTexture.width, _renderTexture.height, TextureFormat.RGB24, false, false);
            // ReadPixels reads from the active render texture, so the capture texture is swapped
            // in and the previous one restored afterwards.
            RenderTexture currentActiveRT = RenderTexture.active;
            RenderTexture.active = _renderTexture;
            tex.ReadPixels(new Rect(0, 0, _renderTexture.width, _renderTexture.height), 0, 0);
            tex.Apply();
            RenderTexture.active = currentActiveRT;

            // Local files are named by page number (1.png, 2.png and so on) and overwrite earlier
            // captures.
            string path = _pathToSave + @"/" + pageNumber + ".png";
            File.WriteAllBytes(path, tex.EncodeToPNG());

            if(_reporterToLms.IsReportNeeded)
            {
                // Upload names add a random number from 11111 to 99998 (the int Range upper bound
                // is exclusive) and a timestamp, which keep names from different runs apart.
                string randomPart = "_" + UnityEngine.Random.Range(11111, 99999).ToString() + "_";
                path = "DL_" + pageNumber + randomPart + (DateTime.Now).ToString("yyyyMMdd_HHmmss") + ".png";

                // Uploads run as separate coroutines, so the loop moves on to the next page
                // without waiting.
                StartCoroutine(ToServer(path, tex.EncodeToPNG(), pageNumber));
            }

            page.SetActive(false);
            pageNumber++;
        }

        if (!_reporterToLms.IsReportNeeded)
        {
            _buttonExit.interactable = true;
            _buttonExit2.interactable = true;
        }
    }

    private IEnumerator ToServer(string fileName, byte[] data, int pageNumber)
    {
        WWWForm form = new WWWForm();
        form.AddBinaryData("myimage", data, fileName, "application/octet-stream");
        form.AddField("name", fileName);
        WWW request = new WWW(_uploadAddress, form);
        yield return request;
        if (request.error != null)
        {
            // A failure is noted in the result text but adds no report entry; it still counts
            // as an ended upload below.
            _result += "Лист глушения" + ". Стр. " + pageNumber + ": " + "Произошла ошибка при отправке..." + Environment.NewLine;
        }
        else
        {
            string AddressImg = _uploadAddress + fileName;
            _result += "Лист глушения" + ". Стр. " + pageNumber + ": " + AddressImg + Environment.NewLine;
            if (_reporterToLms.IsReportNeeded)
            {
                var timeStamp = System.DateTime.Now.ToString(@"yyyy-MM-dd\ HH:mm:ss\ ");
                var reportStep = new ReportStorageStepClass() { guid_id = Guid.NewGuid().ToString(), definition_description = "Лист глушения" + ". Стр. " + pageNumber + ": " + AddressImg, datatime_real = timeStamp, datatime_simulation = timeStamp, type = "CheckList screenshot", completed = 1, passed = 1, categoty = "" };
                _reporterToLms.AddDataToReport(reportStep);
            }
        }
        request.Dispose();
        // With a report needed, the exit buttons unlock and the report is sent when every page's
        // upload has ended, whether each succeeded or not, so all page entries are in it.
        if (++_uploadsEnded == _pages.Count)
        {
            _buttonExit.interactable = true;
            _buttonExit2.interactable = true;
            _reporterToLms.SendReport();
        }
    }
}
