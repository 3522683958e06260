/*
 * One step record for the LMS report: what was done, when, and whether it was completed and passed.
 */
using System;

[Serializable]
public class ReportStorageStepClass
{
    public string guid_id;
    public string definition_description;
    public string datatime_real;
    public string datatime_simulation;
    public string type;
    public float completed;
    public float passed;
    public string categoty;
}
