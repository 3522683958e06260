using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Multi-position switch: a RectTransform snapped to one of several anchor points, moved by Up,
/// Down or SetCurrentPosition. Every move copies the target point's anchors, pivot and position. It
/// then updates the enabled state of the helper arrows, turns the scenario trigger on only at
/// _neededPosition, and raises ValueChanged with the new index. While the panel scaler is resizing,
/// a coroutine re-snaps the switch every frame.
/// </summary>
public class ToggleController : MonoBehaviour
{
    public event Action<int, MonoBehaviour> ValueChanged;

    [SerializeField] private PanelScaler _panelScaler;
    [SerializeField] private List<RectTransform> positions;
    [SerializeField] private List<RectTransform> _yPositions;
    [SerializeField] private int _currentPosition;
    [SerializeField] private Button _helperDown;
    [SerializeField] private Button _helperUp;
    [SerializeField] private int _neededPosition;
    [SerializeField] private Scenario_Trigger _trigger;

    private RectTransform _controllerTransform;
    private NewButtonUI _helperDownUI;
    private NewButtonUI _helperUpUI;

    public int CurrentPosition => _currentPosition;

    /// <summary>
    /// Clamps at the last index: with three points, Up from 1 gives 2, and Up from 2 stays at 2.
    /// </summary>
    public void Up()
    {
        _currentPosition++;
        if (_currentPosition >= _yPositions.Count - 1)
        {
            _currentPosition = _yPositions.Count - 1;
        }
        UpdatePosition();
    }

    public void Down()
    {
        _currentPosition--;
        if (_currentPosition < 0)
        {
            _currentPosition = 0;
        }
        UpdatePosition();
    }

    /// <summary>
    /// Can run before Start, so it fetches the helper components itself. Turning helpers off also
    /// stops UpdatePosition from changing them later.
    /// </summary>
    public void SetActiveHelpers(bool isActive)
    {
        if (_helperDownUI == null || _helperUpUI == null)
        {
            _helperDownUI = _helperDown.GetComponent<NewButtonUI>();
            _helperUpUI = _helperUp.GetComponent<NewButtonUI>();
        }
        _helperDownUI.SetEnabled(isActive);
        _helperUpUI.SetEnabled(isActive);
        _isHelpersEnabled = isActive;
    }

    /// <summary>
    /// Clamps to the range 0 to Count-1, so -3 becomes 0, and 7 with five points becomes 4.
    /// </summary>
    public void SetCurrentPosition(int newPosition)
    {
        _currentPosition = newPosition;
        if (_currentPosition < 0)
        {
            _currentPosition = 0;
        }
        else if (_currentPosition >= _yPositions.Count - 1)
        {
            _currentPosition = _yPositions.Count - 1;
        }
        UpdatePosition();
    }

    private void Start()
    {
        _panelScaler.ScaleChangedStart += StartRecalculate;
        _panelScaler.ScaleChangedFinish += StopRecalculate;

        // A filled positions list replaces _yPositions, so either inspector list can define the
        // points.
        if (positions.Count != 0)
        {
            _yPositions.Clear();
            foreach (RectTransform position in positions)
            {
                _yPositions.Add(position);
            }
        }

        // The helper lookups must happen before the first UpdatePosition, which uses them.
        _controllerTransform = GetComponent<RectTransform>();
        _helperDownUI = _helperDown.GetComponent<NewButtonUI>();
        _helperUpUI = _helperUp.GetComponent<NewButtonUI>();
        UpdatePosition(); 
    }

    private Coroutine _recalculatePoints;

    private void StartRecalculate()
    {
        _recalculatePoints = StartCoroutine(RecalculatePoints());
    }

    private void StopRecalculate()
    {
        StopCoroutine(_recalculatePoints);
    }

    /// <summary>
    /// Refreshes the points and re-snaps after each frame has rendered, so the switch follows its
    /// point while the panel scales.
    /// </summary>
    private IEnumerator RecalculatePoints()
    {
        while (true)
        {
            if (positions.Count != 0)
            {
                _yPositions.Clear();
                foreach (RectTransform position in positions)
                {
                    _yPositions.Add(position);
                }
            }

            yield return new WaitForEndOfFrame();
            UpdatePosition();
        }
    }

    /// <summary>
    /// True by default, so the helpers react until SetActiveHelpers(false) is called.
    /// </summary>
    private bool _isHelpersEnabled = true;

    /// <summary>
    /// Needs a non-empty _yPositions and an in-range _currentPosition; the clamping in the public
    /// movers keeps it in range.
    /// </summary>
    private void UpdatePosition()
    {
        _controllerTransform.anchorMax = _yPositions[_currentPosition].anchorMax;
        _controllerTransform.anchorMin = _yPositions[_currentPosition].anchorMin;
        _controllerTransform.pivot = _yPositions[_currentPosition].pivot;
        _controllerTransform.position = _yPositions[_currentPosition].position;

        if (_isHelpersEnabled)
        {
            // The first point disables the down arrow and the last disables the up arrow; a list
            // with one point only ever hits the first branch.
            if (_currentPosition == 0)
            {
                _helperDown.interactable = false;
                _helperDownUI.SetEnabled(false);
                _helperUp.interactable = true;
                _helperUpUI.SetEnabled(true);
            }
            else if (_currentPosition == _yPositions.Count - 1)
            {
                _helperDown.interactable = true;
                _helperDownUI.SetEnabled(true);
                _helperUp.interactable = false;
                _helperUpUI.SetEnabled(false);
            }
            else
            {
                _helperDown.interactable = true;
                _helperDownUI.SetEnabled(true);
                _helperUp.interactable = true;
                _helperUpUI.SetEnabled(true);
            }
        }

        if (_currentPosition == _neededPosition)
        {
            _trigger.On();
        }
        else
        {
            _trigger.Off();
        }
        
        ValueChanged?.Invoke(_currentPosition, this);
    }
}
