/*
 * Shows a helper panel while the pointer is over this element and hides it once the pointer has
 * been away long enough. Entering cancels any running countdown. Leaving starts a countdown only
 * if none is running, and when it ends the panel is hidden and _disableEvent fires.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class Helpers : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    #region Private variables
    [SerializeField] private GameObject _helpers;
    
    [SerializeField] private float _deadTimeEtalon = 5f;
    private float _deadTime;

    private Coroutine _waitCoroutine;
    #endregion

    public UnityEvent _disableEvent;

    private void Start()
    {
        _deadTime = _deadTimeEtalon;
    }

    #region Event triggers
    public void OnPointerEnter(PointerEventData eventData)
    {
        _helpers.SetActive(true);
        StopDeadWaiting();
    }

    public void OnPointerExit(PointerEventData eventdata)
    {
        StartDeadWaiting();
    }
    #endregion

    #region Coroutine
    public void StartDeadWaiting()
    {
        if (_waitCoroutine == null)
        {
            // The null check keeps repeated exits from starting parallel countdowns.
            _deadTime = _deadTimeEtalon * Time.timeScale;
            _waitCoroutine = StartCoroutine(WaitDead(0.5f));
        }
    }

    public void StopDeadWaiting()
    {
        if (_waitCoroutine != null)
            StopCoroutine(_waitCoroutine);
        _waitCoroutine = null;
        _deadTime = _deadTimeEtalon * Time.timeScale;
    }

    private IEnumerator WaitDead(float delay)
    {
        do
        {
            // Ticks every half second of scaled time. With the default 5 and a time scale of 1,
            // _deadTime goes 4.5, 4 … 0, so the panel hides after ten waits.
            yield return new WaitForSeconds(delay);
            _deadTime -= delay;
        } while (_deadTime > 0);

        _helpers.SetActive(false);
        _disableEvent?.Invoke();
        _deadTime = _deadTimeEtalon * Time.timeScale;
        _waitCoroutine = null;
        yield return null;
    }
    #endregion
}
