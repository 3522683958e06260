/*
 * Connects the exam to the LMS. ReporterToLMS fills the score fields and the mode, role and variant,
 * hands over the run's records with AppendDataToReport and calls CommitToLRS, which adds the step
 * records and effects of the scene's scenario (_scenarioEditor, when set) and posts one xAPI
 * "completed" statement as JSON to the learning record store at _endpoint.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

public class xAPI : MonoBehaviour
{
    [SerializeField] private string _endpoint;
    [SerializeField] private string _actorMbox;
    [SerializeField] private string _activityId;
    [SerializeField] private ScenarioEditor _scenarioEditor;

    public float max;
    public float min;
    public float score;
    public bool completion;
    public bool success;
    public string examMode;
    public string role;
    public string variant;

    private ReportStorageClass _reportStorage = new ReportStorageClass();

    public void AppendDataToReport(ReportStorageClass reportStorage)
    {
        _reportStorage.ReportStorageStepsList.AddRange(reportStorage.ReportStorageStepsList);
        _reportStorage.ReportStorageEffextsList.AddRange(reportStorage.ReportStorageEffextsList);
    }

    public void CommitToLRS()
    {
        if (_scenarioEditor != null)
        {
            AppendDataToReport(_scenarioEditor.ReportStorage);
        }
        var statement = new
        {
            actor = new { mbox = _actorMbox },
            verb = new { id = "http://adlnet.gov/expapi/verbs/completed" },
            @object = new { id = _activityId },
            result = new { score = new { raw = score, min, max }, completion, success },
            context = new
            {
                extensions = new Dictionary<string, object>
                {
                    { _activityId + "/role", role },
                    { _activityId + "/variant", variant },
                    { _activityId + "/examMode", examMode },
                    { _activityId + "/steps", _reportStorage.ReportStorageStepsList },
                    { _activityId + "/effects", _reportStorage.ReportStorageEffextsList }
                }
            }
        };
        StartCoroutine(SendStatement(JsonConvert.SerializeObject(statement)));
    }

    private IEnumerator SendStatement(string json)
    {
        var headers = new Dictionary<string, string>
        {
            { "Content-Type", "application/json" },
            { "X-Experience-API-Version", "1.0.3" }
        };
        WWW request = new WWW(_endpoint, Encoding.UTF8.GetBytes(json), headers);
        yield return request;
        if (request.error != null)
        {
            Debug.LogError("LRS: " + request.error + " " + request.text);
        }
        request.Dispose();
    }
}
