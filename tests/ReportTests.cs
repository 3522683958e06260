/*
 * Covers the end of an exam, from score to delivery: the report screen builds checklist rows and a
 * header, asks for a name and checks it, and writes a PDF to the desktop. Chart and kill sheet
 * captures are saved and uploaded, and records reach an xAPI statement. BuildScene wires one
 * shared ReporterToLMS into the report, both capture screens and the kill sheet, so rows and
 * upload records collect in a single store that Records reads through reflection. Tests that send
 * or upload point the components at the server from Serve and read its stored requests through
 * Store and Statement. They poll with WaitUntil until the exit buttons become interactable again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Scenarios;
using UglyToad.PdfPig;
using UnityEngine;
using UnityEngine.UI;
using XCharts.Runtime;
using Xunit;

/// <summary>The end of an exam: report screen, PDF, captures with uploads, LMS statement.</summary>
public class ReportTests : SceneTest
{
    private Report _report;
    private ReporterToLMS _lms;
    private DrillingCheckList _drillerList;
    private SupervisorCheckList _supervisorList;
    private Transform _rows;
    private GameObject _namePanel;
    private InputField _fio;
    private Text _header;
    private Button _exit, _exit2, _finish, _pause;
    private TestScreen _charts;
    private ScreenDampingList _killSheet;

    /// <summary>An address on a loopback port that nothing listens on.</summary>
    private static string ClosedPort()
    {
        // Binding port 0 lets the system pick a free port. Stopping the listener at once leaves a
        // port where connections are refused, so uploads and statements to it fail.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return "http://127.0.0.1:" + port;
    }

    private static string PdfText(string path)
    {
        // PdfPig extracts each page's text, and the pages are joined with spaces into one string
        // for Contains checks.
        using var pdf = PdfDocument.Open(path);
        return string.Join(" ", pdf.GetPages().Select(p => p.Text));
    }

    /// <summary>
    /// Reads a private string field by name through reflection; a missing field makes the GetValue
    /// call throw.
    /// </summary>
    private static string Field(object target, string name) =>
        (string)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

    /// <summary>
    /// The driller, supervisor and capture paths all add records to the reporter's private store,
    /// so the size of this list shows how many steps or uploads were reported.
    /// </summary>
    private List<ReportStorageStepClass> Records() =>
        ((ReportStorageClass)typeof(ReporterToLMS).GetField("_reportStorage", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_lms)).ReportStorageStepsList;

    /// <summary>The report screen with its reporters and capture chain, wired as the exam scenes wire them.</summary>
    private void BuildScene(bool isXapi = false, bool reportNeeded = false, string server = null, bool hardClose = false, int pageCount = 2)
    {
        var camera = Make<Camera>("ScreenCamera");
        // One render texture is shared by both capture screens; 64 by 32 keeps the captured images
        // small.
        var texture = new RenderTexture(64, 32, 24);
        // The exit buttons start disabled, so tests can wait for them to become interactable as
        // the sign that saving or uploading has ended.
        _exit = Make<Button>(null, "m_Interactable", false);
        _exit2 = Make<Button>(null, "m_Interactable", false);
        _finish = Make<Button>("Finish");
        _pause = Make<Button>("Pause");
        // With a null server the endpoint strings are built from a null prefix, but the reporter
        // gets no xAPI component, so nothing is sent.
        var xapi = Make<xAPI>(null, "_endpoint", server + "/xapi/statements", "_actorMbox", "mailto:student@example.invalid", "_activityId", "http://example.invalid/simulator");
        _lms = Make<ReporterToLMS>(null, "_xAPI", server == null ? null : xapi, "_isReportNeeded", reportNeeded);
        var killSheet = Make<Text>("KillSheet").gameObject;
        killSheet.SetActive(false);
        // Each kill sheet page is a child of the hidden sheet; with pageCount 3 the captures are
        // expected as 1.png to 3.png.
        var pages = Enumerable.Range(1, pageCount).Select(i => Make<Text>("Page" + i, killSheet).gameObject).ToList();
        _killSheet = Make<ScreenDampingList>(null, "_screenCamera", camera, "_renderTexture", texture, "_dampingList", killSheet, "_pages", pages,
            "_buttonExit", _exit, "_buttonExit2", _exit2, "_reporterToLms", _lms, "_uploadAddress", server + "/mimg/");
        // Six chart objects, matching the six chart images the capture tests count.
        var charts = new[] { "Throttles", "Level", "Pumps", "Manometers", "Plast", "WeakPlast" }.Select(n => Make<LineChart>(n).gameObject).ToList();
        _charts = Make<TestScreen>(null, "_screenCamera", camera, "_renderTexture", texture, "_charts", charts, "_buttonExit", _exit,
            "_screenDampingList", _killSheet, "_reporterToLms", _lms, "_uploadAddress", server + "/mimg/");
        var desktop = Make<ReportToDesktop>(null, "_screenCharts", _charts, "_buttonExit", _exit);
        var closeLabel = Make<Text>("CloseParameter");
        var closeParameter = closeLabel.gameObject.AddComponent<ConditionElement>();
        Set(closeParameter, "_valueText", closeLabel);
        Set(closeParameter, "_isCloseParameter", true);
        // hardClose picks the close method shown on the conditions panel that the report reads;
        // only the failed report test sets it.
        closeParameter.SetValue((int)(hardClose ? CloseParameter.Жесткий : CloseParameter.Мягкий));
        var conditions = Make<Conditions>(null, "_closeParameter", closeParameter);
        _drillerList = Make<DrillingCheckList>(null, "_conditions", conditions);
        _supervisorList = Make<SupervisorCheckList>();

        // The row prefab stays inactive; the report clones it under _rows, one clone per heading
        // or step row.
        var row = Make<ReportStep>("Row");
        Set(row, "_titleText", Make<Text>("Title", row.gameObject));
        Set(row, "_resultText", Make<Text>("Result", row.gameObject));
        row.gameObject.SetActive(false);
        _rows = Make<Text>("Rows").transform;
        _header = Make<Text>("TotalPoints");
        _namePanel = Make<Text>("InputFIO").gameObject;
        _namePanel.SetActive(false);
        _fio = Make<InputField>("FIO", _namePanel);
        _report = Make<Report>(null, "_reportToDesktop", desktop, "_checkList", _drillerList, "totalPoints", _header, "_elementPrefab", row.gameObject,
            "_parentForElements", _rows, "_conditions", conditions, "_backGround", Make<Text>("Background").gameObject, "_inputFIO", _namePanel,
            "_fio", _fio, "_finishButton", _finish, "_pauseButton", _pause, "_supervisorCheckList", _supervisorList, "_isXapi", isXapi, "_reporterToLms", _lms);
        // The desktop reporter and the kill sheet both need the report, which exists only now, so
        // they are set after it is made.
        Set(desktop, "_report", _report);
        Set(_killSheet, "_report", _report);
        Play();
        desktop.SetStartTime();
    }

    [Fact]
    public void R1_DrillerReport_FillsRowsAndAcceptsOnlyFullName()
    {
        BuildScene();
        var nameFields = new List<InputField> { _fio, Make<InputField>("SealingReportName") };
        var transfer = Make<TransferNameInput>(null, "_nameInputs", nameFields);
        var dateField = Make<InputField>("Date");
        Make<DateSetter>(null, "_dateFields", new List<InputField> { dateField });
        // One frame lets DateSetter fill its fields with today's date in day.month.year form.
        Player.Frame(0.02f);
        Assert.Equal(DateTime.Now.ToString("dd.MM.yyyy"), dateField.text);
        // Setting both discharge lines to 1 makes the second row, the discharge line step, score
        // its full 2 of 2.
        _drillerList.DischargeLine1 = 1;
        _drillerList.DischargeLine2 = 1;

        // 60 points against the driller maximum of 68.5 gives the header "60 of 68.5" and builds
        // 50 rows, with headings such as row 0 among them.
        _report.GenerateReport(60, false);

        Assert.Equal("Чек-лист бурильщика." + Environment.NewLine + "Получено 60 баллов из 68.5", _header.text);
        Assert.Equal(50, _rows.childCount);
        var heading = _rows.GetChild(0).GetComponent<ReportStep>();
        var discharge = _rows.GetChild(1).GetComponent<ReportStep>();
        Assert.Equal(Environment.NewLine + "Подготовка к бурению." + Environment.NewLine + Environment.NewLine, heading.SendResult());
        Assert.Equal("Настройка нагнетательной линии насосов.  Количество баллов: 2/2.", discharge.SendResultForXAPI());
        Assert.True(discharge.IsStepCorrect);
        Assert.False(_rows.GetChild(3).GetComponent<ReportStep>().IsStepCorrect);
        Assert.True(_namePanel.activeSelf);

        // A two-letter name is refused: the name panel stays open and exit stays disabled.
        transfer.OnEndEditName("Ив");
        _report.AcceptFIO();
        Assert.True(_namePanel.activeSelf);
        Assert.False(_exit.interactable);

        // A full name is accepted. TransferNameInput copies it into the second name field, the
        // panel closes, exit is enabled, and all 50 rows are kept as records.
        transfer.OnEndEditName("Иванов Иван Иванович");
        _report.AcceptFIO();
        Assert.Equal("Иванов Иван Иванович", nameFields[1].text);
        Assert.False(_namePanel.activeSelf);
        Assert.True(_exit.interactable);
        Assert.Equal(50, Records().Count);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void R2_AcceptFIO_WritesPdfWithHeaderAndName(bool supervisor)
    {
        BuildScene();
        _report.SetScenarioMode("Экзамен");
        // Supervisor reports score against 88 and driller reports against 68.5. So 70 of 88 gives
        // 80% (79.5 rounded) and 60 of 68.5 gives 88% (87.6 rounded).
        if (supervisor) _report.GenerateReportSupervisor(70);
        else _report.GenerateReport(60, false);
        _fio.text = supervisor ? "Петров Петр" : "Сидоров Сидор";
        _report.AcceptFIO();

        // The supervisor PDF goes into a folder named after the first word of the name, with the
        // chart and kill sheet captures beside it. The driller PDF lies on the desktop with the
        // surname in its file name.
        string folder = Path.Combine(Desktop, "Супервайзер", "Петров");
        string text = PdfText(supervisor ? Path.Combine(folder, "Отчет.pdf") : Path.Combine(Desktop, "Отчет Сидоров.pdf"));
        Assert.Contains(supervisor ? "Получено 70 баллов из 88" : "Получено 60 баллов из 68.5", text);
        Assert.Contains(supervisor ? "Результат выполнения: 80%" : "Результат выполнения: 88%", text);
        Assert.Contains("Дата прохождения экзамена: " + DateTime.Now.ToString("dd/MM/yyyy") + " ФИО студента: " + _fio.text, text);
        if (supervisor)
        {
            // Supervisor captures finish later, so the test waits for the second exit button
            // before counting six chart images and two kill sheet pages.
            Assert.True(WaitUntil(() => _exit2.interactable));
            Assert.Equal(6, Directory.GetFiles(Path.Combine(folder, "Графики"), "*.png").Length);
            Assert.Equal(2, Directory.GetFiles(Path.Combine(folder, "Лист глушения"), "*.png").Length);
        }
    }

    [Fact]
    public void R1_SupervisorReport_KillSheetAndCloseValveRowsPassOnlyAtFullPoints()
    {
        BuildScene();
        _report.GenerateReportSupervisor(70);

        // Both rows score 0 in this scene, so each reports 0 of its maximum and is not marked
        // correct. Points keep the comma decimal, as in 22,5.
        foreach (var (title, points) in new[] { ("Расчет листа глушения.", "0/22,5."), ("Закрытие коренной гидравлической задвижки.", "0/2.") })
        {
            var row = Enumerable.Range(0, _rows.childCount).Select(i => _rows.GetChild(i).GetComponent<ReportStep>())
                .Single(r => r.SendResultForXAPI().StartsWith(title));
            Assert.EndsWith("Количество баллов: " + points, row.SendResultForXAPI());
            Assert.False(row.IsStepCorrect);
        }
    }

    [Fact]
    public void R2_ReportWrittenAgain_ReplacesTheOldFile()
    {
        BuildScene();
        _report.GenerateReport(60, false);
        // Both names begin with the same surname, so the second accept writes to the same path. A
        // single end-of-file marker shows the file was replaced, not appended, and its text holds
        // only the second name.
        _fio.text = "Кузнецов Эдуард Вячеславович-Щукин Юлий Фёдорович Жаботинский";
        _report.AcceptFIO();
        _fio.text = "Кузнецов Иван";
        _report.AcceptFIO();

        string path = Path.Combine(Desktop, "Отчет Кузнецов.pdf");
        // Latin1 maps each byte to one character, so the binary PDF content can be searched for
        // the %%EOF marker.
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(File.ReadAllText(path, System.Text.Encoding.Latin1), "%%EOF"));
        Assert.Contains("ФИО студента: Кузнецов Иван Подпись", PdfText(path));
    }

    [Theory]
    [InlineData(false, "Чек-лист бурильщика. ПРОВАЛ. Гидроразрыв пласта. Экзамен НЕ сдан.", "из 67.5", 49)]
    [InlineData(true, "Чек-лист супервайзера. ПРОВАЛ. Гидроразрыв пласта. Экзамен НЕ сдан.", "из 88", 23)]
    public void R1_FailedReport_HeaderMaximumAndPauseFollowRole(bool supervisor, string title, string maximum, int rows)
    {
        // With a failure reason the header names the failure and says the exam is not passed.
        // Under the hard close method the driller gets 49 rows against 67.5, and the supervisor 23
        // rows against 88.
        BuildScene(hardClose: true);
        if (supervisor) _report.GenerateReportSupervisor(10, true, "Гидроразрыв пласта.");
        else _report.GenerateReport(10, true, "Гидроразрыв пласта.");

        Assert.Equal(title + Environment.NewLine + "Получено 10 баллов " + maximum, _header.text);
        Assert.Equal(rows, _rows.childCount);
        // Only the supervisor failure pauses the application; the driller keeps the finish and
        // pause buttons usable.
        Assert.Equal(supervisor, PauseApplication.IsApplicationPause);
        Assert.Equal(!supervisor, _finish.interactable && _pause.interactable);
        Assert.True(_namePanel.activeSelf);
    }

    [Fact]
    public void R1_XapiMode_SkipsNamePanelAndSendsDrillerStatement()
    {
        // In xAPI mode the name panel is skipped and exit is enabled at once. The PDF is written
        // with an empty name, so its file name has a space before the extension and it has no
        // student name line.
        string server = Serve();
        BuildScene(isXapi: true, reportNeeded: true, server: server);
        _report.SetScenarioMode("Экзамен");
        _report.GenerateReport(60, false);

        Assert.False(_namePanel.activeSelf);
        Assert.True(_exit.interactable);
        Assert.DoesNotContain("ФИО студента", PdfText(Path.Combine(Desktop, "Отчет .pdf")));
        var extensions = Statement()["context"]["extensions"];
        Assert.Equal("Бурильщик", (string)extensions["http://example.invalid/simulator/role"]);
        // The statement carries the role and one step entry per report row, 50 here.
        Assert.Equal(50, extensions["http://example.invalid/simulator/steps"].Count());
    }

    [Fact]
    public void R3_TakeScreen_SavesCapturesAndUploadsThemWithAddresses()
    {
        string server = Serve();
        BuildScene(reportNeeded: true, server: server, pageCount: 3);
        string folder = Path.Combine(Desktop, "Captures");
        // Captures go under the given folder: charts in one subfolder, kill sheet pages numbered
        // in another.
        _charts.TakeScreen(folder);

        Assert.True(WaitUntil(() => _exit.interactable && _exit2.interactable));
        Assert.Equal(6, Directory.GetFiles(Path.Combine(folder, "Графики"), "*.png").Length);
        Assert.Equal(new[] { "1.png", "2.png", "3.png" }, Directory.GetFiles(Path.Combine(folder, "Лист глушения")).Select(Path.GetFileName).OrderBy(n => n));
        var uploads = Directory.GetFiles(Path.Combine(Store, "mimg")).Select(Path.GetFileName).ToList();
        // Six charts and three pages make nine uploads. Each is stored at the server and reported
        // as one record whose description ends with its upload address.
        Assert.Equal(9, uploads.Count);
        Assert.Equal(9, Records().Count);
        Assert.All(uploads, n => Assert.Single(Records(), r => r.definition_description.EndsWith(" " + server + "/mimg/" + n)));
        Assert.Equal(9, Statement()["context"]["extensions"]["http://example.invalid/simulator/steps"].Count()); // sent after the last page
    }

    [Fact]
    public void R3_ServersUnreachable_ResultTellsFailureButtonsReturnLrsErrorLogged()
    {
        var errors = new StringWriter();
        TextWriter stderr = Console.Error;
        // Standard error is captured because the failed statement is expected to be logged with an
        // LRS prefix. Waiting on that text as well as on the buttons ensures the statement attempt
        // has ended before the asserts run.
        Console.SetError(errors);
        try
        {
            BuildScene(reportNeeded: true, server: ClosedPort());
            _charts.TakeScreen(Path.Combine(Desktop, "Captures-unreachable"));
            Assert.True(WaitUntil(() => _exit.interactable && _exit2.interactable && errors.ToString().Contains("LRS: ")));
        }
        finally
        {
            Console.SetError(stderr);
        }
        // _result collects one line per capture; failures name the chart or page, such as kill
        // sheet page 2. No records are added.
        string result = Field(_killSheet, "_result");
        Assert.Contains("График скоростей насосов:  Произошла ошибка при отправке графика...", result);
        Assert.Contains("Лист глушения. Стр. 2: Произошла ошибка при отправке...", result);
        Assert.Empty(Records());
    }

    [Fact]
    public void R3_SaveChartsAsImage_WritesThrottleAndLevelPngs()
    {
        var throttles = Make<ThrottlesChart>(null, "_lineChart", Make<LineChart>("Throttles"));
        var level = Make<LiquidLevelChart>(null, "_lineChart", Make<LineChart>("Level"));
        var controller = Make<ChartsController>(null, "_throttlesChart", throttles, "_liquidLevelChart", level);
        Play();
        controller.SaveChartsAsImage();

        // Images go to SavedImage on the desktop, one file per chart, named after its chart
        // object.
        var files = Directory.GetFiles(Path.Combine(Desktop, "SavedImage")).OrderBy(n => n).ToArray();
        Assert.Equal(new[] { "Level.png", "Throttles.png" }, files.Select(Path.GetFileName));
        // 0x89 is the first byte of the PNG signature, so each saved file starts as a PNG.
        Assert.All(files, f => Assert.Equal(0x89, File.ReadAllBytes(f)[0]));
    }

    [Fact]
    public void R4_SendReport_DeliversOneStatementOnlyWhenSwitchedOnWithXapi()
    {
        BuildScene(server: Serve());
        _lms.SetRole("Супервайзер");
        // The maximum comes before the achieved score: 88 is sent as max and 70 as raw.
        _lms.SetPoints(88, 70, "Экзамен");
        _lms.AddDataToReport(new ReportStorageStepClass { guid_id = Guid.NewGuid().ToString(), definition_description = "Выводы по глушению.  Количество баллов: 5/5.", completed = 1, passed = 1 });
        // The reporter is not switched on yet, so this send must deliver nothing.
        _lms.SendReport();
        // This second reporter is switched on but has no xAPI component, so it sends nothing
        // either.
        Make<ReporterToLMS>(null, "_isReportNeeded", true).SendReport();
        Set(_lms, "_isReportNeeded", true);
        // Only this send, switched on and with xAPI, should reach the server.
        _lms.SendReport();

        var statement = Statement();
        // A short pause lets any extra request arrive before the store is checked for exactly one
        // statement.
        Thread.Sleep(200);
        Assert.Single(Directory.GetFiles(Path.Combine(Store, "xapi")));
        Assert.Equal(70f, (float)statement["result"]["score"]["raw"]);
        Assert.Equal(88f, (float)statement["result"]["score"]["max"]);
        var extensions = statement["context"]["extensions"];
        Assert.Equal("Супервайзер", (string)extensions["http://example.invalid/simulator/role"]);
        Assert.Equal("Экзамен", (string)extensions["http://example.invalid/simulator/examMode"]);
        Assert.Equal("Выводы по глушению.  Количество баллов: 5/5.", (string)Assert.Single(extensions["http://example.invalid/simulator/steps"])["definition_description"]);
    }
}
