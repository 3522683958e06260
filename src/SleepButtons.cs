/*
 * Disables the given button for 60 seconds of scaled game time, then makes it clickable again;
 * each call runs its own timer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine;

public class SleepButtons : MonoBehaviour
{
    public void SleepButton(Button button)
    {
        StartCoroutine(Sleeping(button, 60f));
    }

    private IEnumerator Sleeping(Button button, float delay)
    {
        button.interactable = false;
        yield return new WaitForSeconds(delay);
        button.interactable = true;
    }
}
