/*
 * Shows the sent indicator and the message together, then hides both.
 */
using System.Collections;
using UnityEngine;

public class SendReport : MonoBehaviour
{
    [SerializeField] private GameObject _green;
    [SerializeField] private GameObject _reportSended;

    public void ReportSend()
    {
        StartCoroutine(Send());
    }

    private IEnumerator Send()
    {
        _green.SetActive(true);
        _reportSended.SetActive(true);
        // WaitForSeconds counts scaled time, so multiplying by timeScale keeps the display up for
        // about seven real seconds.
        yield return new WaitForSeconds(7f*Time.timeScale);
        _green.SetActive(false);
        _reportSended.SetActive(false);
    }
}
