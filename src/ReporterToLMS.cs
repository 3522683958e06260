/*
 * Collects the exam score, mode, role, variant and per-step records during a run. SendReport then
 * copies them into the xAPI component and commits them to the learning record store. The setters
 * and AddDataToReport must run before SendReport. Nothing is sent when no xAPI component is
 * assigned or reporting is switched off.
 */
using Scenarios;
using UnityEngine;
using UnityEngine.UI;

public class ReporterToLMS : MonoBehaviour
{
    [SerializeField] private xAPI _xAPI;
    [SerializeField] private bool _isReportNeeded;

    private float _maxPoints;
    private float _totalPoints;
    private ReportStorageClass _reportStorage = new ReportStorageClass();
    private string _mode = "";
    private string _role = "";
    private string _variant = "";

    public bool IsReportNeeded => _isReportNeeded;

    public bool IsExam { get; set; } = true;

    public void SetRole(string role)
    {
        _role = role;
    }
    public void SetVariant(string variant)
    {
        _variant = variant;
    }
    public void SetPoints(float max, float total, string mode)
    {
        _maxPoints = max;
        _totalPoints = total;
        _mode = mode;
    }

    public void SendReport()
    {
        if (_xAPI == null)
            return;

        if (_isReportNeeded == false)
            return;

        // The minimum is fixed at zero, and completion and success are always reported as true,
        // whatever the score.
        _xAPI.max = _maxPoints;
        _xAPI.min = 0;
        _xAPI.score = _totalPoints;
        _xAPI.completion = true;
        _xAPI.success = true;
        _xAPI.examMode = _mode;
        _xAPI.role = _role;
        _xAPI.variant = _variant;

        _xAPI.AppendDataToReport(_reportStorage);
        _xAPI.CommitToLRS();
    }

    public void AddDataToReport(ReportStorageStepClass reportStep)
    {
        // Nothing in this class clears the list, so steps keep accumulating for the component's
        // lifetime.
        _reportStorage.ReportStorageStepsList.Add(reportStep);
    }


}
