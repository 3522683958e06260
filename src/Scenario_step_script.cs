/*
 * Runs a step that fires its configured event once and then finishes right away, so the editor
 * moves to the next step without waiting.
 */
using UnityEngine;
using UnityEngine.Events;
public class Scenario_step_script : MonoBehaviour
{
    //привязка к редактору
    ScenarioEditor editor;

    //событие для выполнения - нужно добавить в интерфейс
    public UnityEvent m_MyEvent;

    /// <summary>
    /// инициализация по вызову из редактора
    /// </summary>
    /// <param name="_editor"></param>
    public void Setup(ScenarioEditor _editor)
    {
        editor = _editor;

        //для изменения интерфейса нажимаем:  new UnityEvent - и добавляем в скрипт Setup ниже запуск события при старте
        m_MyEvent.Invoke();

        //переход к следующему шагу
        OK();
        
    }

    public void OK()
    {
        // Setup must run first, because this uses the editor that Setup stores.
        editor.StepFinish();
    }
}
