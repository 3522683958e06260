/*
 * Hides its object five seconds after every enable, so an error message shows only briefly. The
 * wait uses scaled time, so it stretches under slow motion and never ends while timeScale is 0.
 */
using System.Collections;
using UnityEngine;

public class DisableError : MonoBehaviour
{
    private void OnEnable()
    {
        StartCoroutine(WaitAndDisable(5f));
    }

    IEnumerator WaitAndDisable(float delay)
    {
        yield return new WaitForSeconds(delay);
        gameObject.SetActive(false);
    }
   
}
