/*
 * The records of one run for the LMS report: the steps done and the effects of wrong actions.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ReportStorageClass
{
    public List<ReportStorageStepClass> ReportStorageStepsList = new List<ReportStorageStepClass>();
    public List<EffectStorageStepClass> ReportStorageEffextsList = new List<EffectStorageStepClass>();
}
