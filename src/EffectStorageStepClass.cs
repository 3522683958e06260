/*
 * One effect record for the LMS report: a wrong action, its cause and its losses.
 */
using System;

[Serializable]
public class EffectStorageStepClass
{
    public string guid_id;
    public string definition_description;
    public string datatime_real;
    public string datatime_simulation;
    public string cause;
    public string cause_full;
    public string losses;
    public float losses_money;
    public float losses_life_health;
    public float losses_ecology;
}
