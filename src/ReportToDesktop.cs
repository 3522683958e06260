/*
 * Writes the exam result as a PDF containing the exam date, the student's full name outside xAPI
 * mode, and blank signature lines for teacher and student. SetStartTime must run first, because
 * the report prints the date it records. The student variant saves one file on the desktop named
 * after the first word of the name, then enables the exit button. The supervisor variant creates a
 * per-student folder inside a supervisor folder on the desktop, writes the PDF there, and has the
 * chart screen capture images into the same folder.
 */
using System;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;
using UnityEngine;
using UnityEngine.UI;

public class ReportToDesktop : MonoBehaviour
{
    private string _startTime;
    private string _endTime;
    /// <summary>
    /// Filled by SetStartTime; if that was never called the field is null and the date line prints
    /// empty.
    /// </summary>
    private string _startDate;

    [SerializeField] private TestScreen _screenCharts;
    [SerializeField] private Scenarios.Report _report;
    [SerializeField] private Button _buttonExit;

    public void SetStartTime()
    {
        _startTime = System.DateTime.Now.ToString("HH:mm:ss");

        _startDate = System.DateTime.Now.ToString("dd/MM/yyyy");
    }

    public void SendReportToDesktop(string result, string FIO, bool isXapi)
    {


        try
        {
            _endTime = System.DateTime.Now.ToString("HH:mm:ss");

            string path = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

            // Only the text before the first space is used in the path; a name without spaces is
            // used whole, and a null name throws and is caught by the outer handler.
            string name = FIO.Split(' ')[0];

            path += "/Отчет " + name + ".pdf";

            string reportText = "";
            reportText += result;
            reportText += Environment.NewLine;

            reportText += "Дата прохождения экзамена: " + _startDate + Environment.NewLine + Environment.NewLine;

            if (isXapi == false)
                reportText += "ФИО студента: " + FIO + Environment.NewLine + Environment.NewLine;

            reportText += "Подпись преподавателя: " + Environment.NewLine + Environment.NewLine;
            reportText += "Подпись студента: " + Environment.NewLine;

            Document doc = new Document();
            // Identity-H encoding with the bundled TTF lets the Cyrillic labels render; if the
            // font file is missing, this throws and no PDF is written.
            iTextSharp.text.Font font = new iTextSharp.text.Font(BaseFont.CreateFont(Path.Combine(Application.streamingAssetsPath, "Roboto-Regular.ttf"), BaseFont.IDENTITY_H, false), 12f, iTextSharp.text.Font.NORMAL);

            try
            {
                // Create replaces an existing report of the same name, so each run writes the
                // same path afresh.
                PdfWriter.GetInstance(doc, new FileStream(path, FileMode.Create));
            }
            catch (Exception e)
            {
                // A failure here is only logged, and execution continues to Open with no writer
                // attached.
                Debug.LogError(e);
            }
            doc.Open();
            doc.Add(new Phrase(reportText, font));
            doc.Close();
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
        // Runs even when writing failed, so the user can always leave the report screen.
        _buttonExit.interactable = true;
    }

    /// <summary>
    /// Same report text as the student variant, but saved into per-student folders; this variant
    /// never touches the exit button.
    /// </summary>
    public void SendReportToDesktopSupervisor(string result, string FIO, bool isXapi)
    {


        try
        {
            _endTime = System.DateTime.Now.ToString("HH:mm:ss");

            string path = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

            string name = FIO.Split(' ')[0];

            path += "/Супервайзер";

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            path = path + "/" + name + "";

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            // The folder path is kept before the file name is appended, so the chart images land
            // beside the PDF.
            string screenPath = path;
            path += "/Отчет.pdf";

            string reportText = "";
            reportText += result;
            reportText += Environment.NewLine;

            reportText += "Дата прохождения экзамена: " + _startDate + Environment.NewLine + Environment.NewLine;

            if (isXapi == false)
                reportText += "ФИО студента: " + FIO + Environment.NewLine + Environment.NewLine;

            reportText += "Подпись преподавателя: " + Environment.NewLine + Environment.NewLine;
            reportText += "Подпись студента: " + Environment.NewLine;

            Document doc = new Document();
            iTextSharp.text.Font font = new iTextSharp.text.Font(BaseFont.CreateFont(Path.Combine(Application.streamingAssetsPath, "Roboto-Regular.ttf"), BaseFont.IDENTITY_H, false), 12f, iTextSharp.text.Font.NORMAL);
            try
            {
                PdfWriter.GetInstance(doc, new FileStream(path, FileMode.Create));
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            doc.Open();
            doc.Add(new Phrase(reportText, font));
            doc.Close();
            // Reached only if every PDF step above succeeded; an earlier exception skips the chart
            // capture.
            _screenCharts.TakeScreen(screenPath, "");
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }
}
