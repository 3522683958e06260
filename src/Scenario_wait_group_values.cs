/*
 * Waits until the value of every child Scenario_wait_value lies within that child's A..B range,
 * then finishes the step. Setup locks every Scenario_value in the scene and sends their errors to
 * InCorrectChange. It then unlocks only the values this group watches, whose changes go to
 * CorrectChange. Update checks the group every frame. When all values pass, it may write a report
 * entry, calls StepFinish and locks the watched values again. Both change handlers share one time
 * stamp that limits them to one handled call per second.
 */
using UnityEngine;

public class Scenario_wait_group_values : MonoBehaviour
{
    ScenarioEditor editor;

    [Header("что написать в отчет")]
    public string ToReportString = "";

    /// <summary>
    /// Filled in Setup with every child Scenario_wait_value, including inactive ones. Update and
    /// the relock loop cast each item back to that type.
    /// </summary>
    [HideInInspector] public Component[] all;//наборы параметры

    /// <summary>
    /// Time of the last handled change, of Setup, or of completion.
    /// </summary>
    float _time;//временная задержка

    /// <summary>
    /// Once set, Update stops checking, so the step finishes only once. The initialized flag keeps
    /// Update idle until Setup has run.
    /// </summary>
    bool finished = false;
    bool initialized = false;

    /// <summary>
    /// инициализация по вызову из редактора
    /// </summary>
    /// <param name="_editor"></param>
    public void Setup(ScenarioEditor _editor)
    {
        editor = _editor;

        // Because the stamp starts here, changes in the first second after Setup are ignored.
        _time = Time.time;

        finished = false;
        initialized = true;

        Scenario_value[] scenario_values = FindObjectsOfType<Scenario_value>();
        foreach (Scenario_value sv in scenario_values)
        {
            // Every value in the scene is locked first. A change to any value outside this group
            // then raises ErrorEvent and is logged as a wrong action.
            sv.ChangeAllow = false;
            sv.ErrorEvent.RemoveListener(InCorrectChange);
            // This clears runtime listeners left by earlier steps. Listeners set in the Inspector
            // are not removed.
            sv.ErrorEvent.RemoveAllListeners();
            sv.ErrorEvent.AddListener(InCorrectChange);
            sv.ChangeEvent.RemoveListener(delegate { CorrectChange(); });
            sv.ChangeEvent.RemoveAllListeners();
        }

        all = GetComponentsInChildren(typeof(Scenario_wait_value), true);//перебираем все вейты

        foreach (Component w in all)
        {
            Scenario_wait_value wait = (Scenario_wait_value)w;

            // Only watched values are unlocked, and changing them clears the reminder.
            wait._value.ChangeAllow = true;
            wait._value.ChangeEvent.AddListener(delegate { CorrectChange(); });
            wait.Setup2();
        }  
    }

    //проверяем параметры в наборе
    private void Update()
    {
        if (initialized == false)
        {
            return;
        }
        if (finished == true)
        {
            return;
        }

        bool win = true;

        foreach (Scenario_wait_value w in all)
        {//перебираем все вейты
            // The bounds are inclusive. With A 2 and B 5, the values 2 and 5 pass, while 5.1 fails
            // the whole group and ends the scan.
            if (w._value.my_value >= w.A & w._value.my_value <= w.B)
            {

            }
            else
            {
                win = false;
                break;
            }
        }

        //все внутренние вейты выполнены

        if (win == true)
        {
            // The rest of this Update still runs. Later Updates stop while the object is inactive.
            gameObject.SetActive(false);

            if (editor != null & finished == false)
            {

                // An empty ToReportString skips both the report mark and the step record, but the
                // step still finishes.
                if (ToReportString!="")
                {
                    editor.AddToReport(true);

                    //текущее дата и время
                    // The backslashes make the spaces literal, giving the date, a space, the time
                    // and a trailing space.
                    string time_now_str = System.DateTime.Now.ToString("yyyy-MM-dd\\ HH:mm:ss\\ ");

                    ReportStorageStepClass newsteptoreport = new ReportStorageStepClass();
                    newsteptoreport.guid_id = System.Guid.NewGuid().ToString();
                    newsteptoreport.definition_description = ToReportString;
                    newsteptoreport.datatime_real = time_now_str;
                    newsteptoreport.datatime_simulation = time_now_str;
                    newsteptoreport.type = "Scenario_wait_group_values";
                    newsteptoreport.completed = 1f;
                    newsteptoreport.passed = 1f;
                    newsteptoreport.categoty = "";
                    editor.ReportStorage.ReportStorageStepsList.Add(newsteptoreport);
                }

                
                editor.StepFinish();

                // Values locked again still call InCorrectChange through their listeners, so later
                // changes are logged as errors until another Setup clears them.
                foreach (Component w in all)
                {
                    Scenario_wait_value wait = (Scenario_wait_value)w;
                    wait._value.ChangeAllow = false;
                }
                // Resetting the stamp suppresses error entries for one second after completion.
                _time = Time.time;
                finished = true;
                
            }
        }
    }
    public void CorrectChange()
    {
        // A call within one second of the last handled event is ignored and does not move the
        // stamp. For example, a call at 10.4 after one handled at 10.0 is dropped.
        if (Time.time - _time < 1)
        {
            return;
        }

        _time = Time.time;
        if (editor != null)
        {
            editor.Напоминалка.SetActive(false);
            editor.Напоминалка_текст.text = "";
        }
    }

    /// <summary>
    /// Reached through ErrorEvent, so name is the value's comment. Each accepted call marks a
    /// failure and adds an effects entry with empty causes and zero losses.
    /// </summary>
    public void InCorrectChange(string name)
    {
        if (Time.time - _time < 1)
        {
            return;
        }

        _time = Time.time;
        if (editor != null)
        {
            editor.AddToReport(false);

            //текущее дата и время
            string time_now_str = System.DateTime.Now.ToString("yyyy-MM-dd\\ HH:mm:ss\\ ");

            EffectStorageStepClass newsteptoreport = new EffectStorageStepClass();
            newsteptoreport.guid_id = System.Guid.NewGuid().ToString();
            newsteptoreport.definition_description = "Неверные действия с объектом :" + name+ ". ";
            newsteptoreport.datatime_real = time_now_str;
            newsteptoreport.datatime_simulation = time_now_str;

            newsteptoreport.cause = "";
            newsteptoreport.cause_full = "";
            newsteptoreport.losses = "";
            newsteptoreport.losses_money = 0f;
            newsteptoreport.losses_life_health = 0f;
            newsteptoreport.losses_ecology = 0f;

            editor.ReportStorage.ReportStorageEffextsList.Add(newsteptoreport);
        }
    }
}
