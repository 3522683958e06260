/*
 * Animates this panel between two reference RectTransforms, one expanded and one minimised, by
 * blending position and anchors over _timeToChangeScale seconds. ChangeSize raises
 * ScaleChangedStart before the blend and ScaleChangedFinish after it. Expanding first moves the
 * panel to the end of its sibling list, so it draws over its siblings. Minimising puts back the
 * sibling index recorded in Start, but only once the animation ends. Each completion callback
 * swaps which of the expand and minimise buttons is visible.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;

public class PanelScaler : MonoBehaviour
{
    [SerializeField] [Range(.5f,3f)]private float _timeToChangeScale=1f;

    [SerializeField] Button expandButton;
    [SerializeField] Button minimizeButton;

    [SerializeField] RectTransform ExpandedScale;
    [SerializeField] RectTransform MinimazedScale;


    public event Action ScaleChangedStart;
    public event Action ScaleChangedFinish;


    private int startSibling;
    RectTransform _currentObjectRT;

    private void Start()
    {
        _currentObjectRT = GetComponent<RectTransform>();
        startSibling = _currentObjectRT.GetSiblingIndex();
        expandButton.onClick.AddListener(ExpandPanel);
        minimizeButton.onClick.AddListener(MinimizePanel);
    }

    private void ExpandPanel()
    {
        // A very large index places the panel last among its siblings, so it renders on top.
        _currentObjectRT.SetSiblingIndex(Int32.MaxValue);
        StartCoroutine(ChangeSize(ExpandedScale, () =>
        {
            expandButton.gameObject.SetActive(false);
            minimizeButton.gameObject.SetActive(true);
        }));
    }
    private void MinimizePanel()
    {        
        StartCoroutine(ChangeSize(MinimazedScale, () =>
        {
            _currentObjectRT.SetSiblingIndex(startSibling);
            expandButton.gameObject.SetActive(true);
            minimizeButton.gameObject.SetActive(false);
        }));
    }

    IEnumerator ChangeSize(RectTransform targetRT,Action action)
    {
        ScaleChangedStart?.Invoke();
        float timer = 0;
        while (timer<_timeToChangeScale)
        {
            // The timer advances in real time, because deltaTime / timeScale equals the unscaled
            // delta. When the game is paused (timeScale 0), unscaledDeltaTime is used, which
            // avoids dividing by zero.
            if (Time.timeScale>0)
                timer += Time.deltaTime / Time.timeScale;
            else
                timer += Time.unscaledDeltaTime;
            // Each frame blends from the current value, which eases the motion. Lerp clamps t to
            // 1, so the frame where the timer reaches the duration lands exactly on the target.
            _currentObjectRT.position = Vector3.Lerp(_currentObjectRT.position, targetRT.position, timer / _timeToChangeScale);
            _currentObjectRT.anchorMax =Vector2.Lerp(_currentObjectRT.anchorMax, targetRT.anchorMax, timer / _timeToChangeScale);
            _currentObjectRT.anchorMin = Vector2.Lerp(_currentObjectRT.anchorMin, targetRT.anchorMin, timer / _timeToChangeScale);          
            yield return new WaitForEndOfFrame();
        }
        // The completion callback runs before ScaleChangedFinish, so listeners see the final
        // button state.
        action?.Invoke();
        ScaleChangedFinish?.Invoke();
    }
}
