/*
 * Runs a scenario's steps, which are this object's direct children, one after another. A step
 * begins when its object is activated and sent Setup(this); the step calls StepFinish when it is
 * done, and the next one begins on the editor's next frame, after the finishing step has run to
 * its end. After the last step, or once isFinished is set from outside, no further step begins.
 * Steps add their records to ReportStorage and their marks through AddToReport.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScenarioEditor : MonoBehaviour
{
    public bool isFinished;

    public ReportStorageClass ReportStorage = new ReportStorageClass();

    [Header("Напоминалка")]
    public GameObject Напоминалка;
    public Text Напоминалка_текст;

    private int _currentStep = -1;
    private int _passedCount;
    private int _failedCount;

    private void Start()
    {
        BeginStep(0);
    }

    public void StepFinish()
    {
        StartCoroutine(NextStep());
    }

    private IEnumerator NextStep()
    {
        yield return null;
        BeginStep(_currentStep + 1);
    }

    public void AddToReport(bool passed)
    {
        if (passed)
        {
            _passedCount++;
        }
        else
        {
            _failedCount++;
        }
    }

    private void BeginStep(int index)
    {
        if (isFinished)
        {
            return;
        }
        if (index >= transform.childCount)
        {
            isFinished = true;
            return;
        }
        _currentStep = index;
        GameObject step = transform.GetChild(index).gameObject;
        step.SetActive(true);
        step.SendMessage("Setup", this);
    }
}
