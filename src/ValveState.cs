using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Open/closed valve widget that shows one of two button objects. ChangeState is blocked for root
/// valves, while ChangeStateRoot always toggles; both raise ValveStateChanged. SetState and Start
/// only redraw, without raising the event.
/// </summary>
public class ValveState : MonoBehaviour
{
    public event Action<MonoBehaviour> ValveStateChanged;
    
    [SerializeField] private GameObject _openState;
    [SerializeField] private GameObject _closedState;
    [SerializeField] private bool _isOpen;
    [SerializeField] private bool _isRoot;
    
    public bool IsOpen => _isOpen;

    public void ChangeState()
    {
        if (_isRoot)
        {
            return;
        }
        _isOpen = !_isOpen;
        UpdateState();
        ValveStateChanged?.Invoke(this);
    }

    public void ChangeStateRoot()
    {
        _isOpen = !_isOpen;
        UpdateState();
        ValveStateChanged?.Invoke(this);
    }

    public void DisableButtons()
    {
        _openState.GetComponent<Button>().interactable = false;
        _closedState.GetComponent<Button>().interactable = false;
    }

    public void EnableButtons(bool isEnabled)
    {
        _openState.GetComponent<Button>().interactable = isEnabled;
        _closedState.GetComponent<Button>().interactable = isEnabled;
    }

    /// <summary>
    /// Listeners are not notified, so it sets a state without reporting it as a trainee action.
    /// </summary>
    public void SetState(bool isOpen)
    {
        _isOpen = isOpen;
        UpdateState();
    }

    private void Start()
    {
        UpdateState();
    }

    private void UpdateState()
    {
        _openState.SetActive(_isOpen);
        _closedState.SetActive(!_isOpen);
    }
}
