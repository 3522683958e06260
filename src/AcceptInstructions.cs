/*
 * Scores the crew-briefing answers into SupervisorCheckList when Accept is called, then shows the
 * accepted marker and locks the answer buttons. If the pump was already started, every briefing
 * score is zeroed. Otherwise each score depends on which answer objects are active and on the
 * typed values, checked against values read from _dampingListChecker. Every score is reset before
 * it is checked, so repeated calls never accumulate.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System;
using UnityEngine;
using UnityEngine.UI;


public class AcceptInstructions : MonoBehaviour
{
    [SerializeField] private GameObject _buttonAccepted;
    [SerializeField] private List<Button> _buttons;
    [SerializeField] private DampingListChecker _dampingListChecker;
    [SerializeField] private GameObject _densityAccept;
    [SerializeField] private InputField _densityInput;

    [SerializeField] private GameObject _speedAccept;
    [SerializeField] private InputField _speedInput;

    [SerializeField] private GameObject _maaspAccept;
    [SerializeField] private InputField _maaspInput;

    [SerializeField] private GameObject _speedIncreaseAccept;
    [SerializeField] private InputField _speedIncreaseInput;

    [SerializeField] private List<GameObject> _pumps;
    [SerializeField] private List<GameObject> _controlParametres;
    [SerializeField] private SupervisorCheckList _checkList;

    /// <summary>
    /// Set from outside the class; when true, the briefing earns no points at all.
    /// </summary>
    public bool IsPumpStarted { get; set; }
    public void Accept()
    {
        // Scoring runs first, while the inputs still hold the trainee's answers.
        CheckList();
        _buttonAccepted.SetActive(true);
        foreach (Button item in _buttons)
            item.interactable = false;
    }

    private void CheckList()
    {
        if (IsPumpStarted)
        {
            _checkList.BrigadeInstructionControl = 0;
            _checkList.BrigadeInstructionDensity = 0;
            _checkList.BrigadeInstructionPump1 = 0;
            _checkList.BrigadeInstructionPump2 = 0;
            _checkList.BrigadeInstructionMAASP = 0;
        }
        else
        {
            // One variable is reused for every parse, and each parse overwrites it.
            float answerValue = 0;

            _checkList.BrigadeInstructionDensity = 0;
            // Density earns 1 only if its answer object is active and the input is within 0.01 of
            // _63Value * 1000. For example, _63Value 1.25 expects 1250. Invariant culture means
            // the dot is the decimal separator.
            if (_densityAccept.activeSelf)
                if (float.TryParse(_densityInput.text, NumberStyles.Any, CultureInfo.InvariantCulture, out answerValue))
                    if (Math.Abs(answerValue - _dampingListChecker._63Value * 1000) < 0.01)
                        _checkList.BrigadeInstructionDensity = 1;

            _checkList.BrigadeInstructionPump1 = 0;
            // Pump1 can reach 2: one point for a positive speed, and one if either of the first
            // two pump objects is active.
            if (_speedAccept.activeSelf)
                if (float.TryParse(_speedInput.text, NumberStyles.Any, CultureInfo.InvariantCulture, out answerValue))
                    if (answerValue > 0)
                        _checkList.BrigadeInstructionPump1 += 1;
            if (_pumps[0].activeSelf || _pumps[1].activeSelf)
                _checkList.BrigadeInstructionPump1 += 1;

            _checkList.BrigadeInstructionMAASP = 0;
            // MAASP is compared with _4Value directly, with no scaling, within a 0.01 tolerance.
            if (_maaspAccept.activeSelf)
                if (float.TryParse(_maaspInput.text, NumberStyles.Any, CultureInfo.InvariantCulture, out answerValue))
                    if (Math.Abs(answerValue - _dampingListChecker._4Value) < 0.01)
                        _checkList.BrigadeInstructionMAASP = 1;

            _checkList.BrigadeInstructionPump2 = 0;
            // Pump2 is capped at 1, and any positive value earns it.
            if (_speedIncreaseAccept.activeSelf)
                if (float.TryParse(_speedIncreaseInput.text, NumberStyles.Any, CultureInfo.InvariantCulture, out answerValue))
                    if (answerValue > 0)
                        _checkList.BrigadeInstructionPump2 = 1;

            // Active entries 0, 1 and 9 add 0.5 each, up to 1.5. Any other active entry zeroes the
            // score. For example, entries 0 and 9 give 1.0, and also activating entry 3 gives 0.
            bool hasWrongParameter = false;
            _checkList.BrigadeInstructionControl = 0;
            for (int i = 0; i < _controlParametres.Count; i++)
            {
                if (i == 0 || i == 1 || i == 9)
                {
                    if (_controlParametres[i].activeSelf)
                        _checkList.BrigadeInstructionControl += 0.5f;
                }
                else
                {
                    if (_controlParametres[i].activeSelf)
                        hasWrongParameter = true;
                }
            }

            if (hasWrongParameter)
                _checkList.BrigadeInstructionControl = 0;

        }
    }    

   
     private IEnumerator AcceptInstruct()
    {
        _buttonAccepted.SetActive(true);
        // WaitForSeconds counts scaled time, so multiplying by Time.timeScale keeps the marker up
        // for about seven real seconds. At timeScale 2, for instance, it waits 14 scaled seconds.
        yield return new WaitForSeconds(7 * Time.timeScale);
        _buttonAccepted.SetActive(false);
    }
}
