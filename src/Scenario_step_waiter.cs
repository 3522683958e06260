/*
 * Waits for a set delay and then finishes the step. OK can also be called early; it stops the
 * pending wait so the step does not finish a second time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Scenario_step_waiter : MonoBehaviour
{
    //привязка к редактору
    ScenarioEditor editor;

    /// <summary>
    /// This is passed to WaitForSeconds, so it counts seconds of scaled game time.
    /// </summary>
    public float delay = 1000f;

    Coroutine lastRoutine = null;

    /// <summary>
    /// инициализация по вызову из редактора
    /// </summary>
    /// <param name="_editor"></param>
    public void Setup(ScenarioEditor _editor)
    {
        editor = _editor;
        lastRoutine = StartCoroutine(WaitMethod(delay));
    }

    IEnumerator WaitMethod(float delay_)
    {
        yield return new WaitForSeconds(delay_);
        OK();
    }

    public void OK()
    {
        if (lastRoutine != null) StopCoroutine(lastRoutine);
        gameObject.SetActive(false);
        editor.StepFinish();
    }
}
