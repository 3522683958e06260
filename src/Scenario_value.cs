/*
 * Holds one adjustable value. SetValue stores the new number, then raises ChangeEvent when changes
 * are allowed, or raises ErrorEvent with the comment text when they are not. StringEvent is
 * serializable, so its listeners can be set in the Inspector.
 */
using UnityEngine;
using UnityEngine.Events;
[System.Serializable]
public class StringEvent : UnityEvent<string>
{

}
/// <summary>
/// Значение для уровня
/// </summary>
public class Scenario_value : MonoBehaviour
{
    [Header("Значение")]
    public float my_value;//собственно значение

    public string comment;//комментарий для мха

    public bool ChangeAllow = false;//слушаем ли мы изменения

    public StringEvent ErrorEvent;
    public UnityEvent ChangeEvent;//при изменениях

    private void Start()
    {

    }

    public void SetValue(float newvalue)
    {
        my_value = newvalue;
        // The new value is kept even when the change is reported as an error.
        if (ChangeAllow)
        {
            ChangeEvent.Invoke();
        }
        else
        {
            ErrorEvent.Invoke(comment);
        }
    }
}
