/*
 * Turning the drive on starts a coroutine that, every half second, either changes the axial load
 * or moves the winch. The choice depends on the toggle position read at start and on the current
 * winch height and load. Axial load is capped at 25 and floored at 0. Weight on hook is kept as
 * the starting weight minus the load, and the pump logic is told of each new load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WinchDriveMM : MonoBehaviour
{
    [SerializeField] private ToggleController _toggleController;
    [SerializeField] private Winch _winch;
    [SerializeField] private MenuValue _axialLoad;
    [SerializeField] private MenuValue _weightOnHook;
    [SerializeField] private GameObject _bigAxialLoad;
    [SerializeField] private PumpsLogic _logic;
    [SerializeField] private ToggleState _chiselLoad;
    [SerializeField] private DrillingCheckList _checkList;

    /// <summary>
    /// Hook weight read at Start; the weight-on-hook value is set only as this minus the axial
    /// load.
    /// </summary>
    private float _startWeight;
    private Coroutine _axialLoadChange;
    private bool _isOn;

    public MyEvent _myEvent;

    private void Start()
    {
        _startWeight = _weightOnHook.Value;
    }

    public void StateChanged(bool state)
    {
        _isOn = state;
        _toggleController.SetActiveHelpers(!_isOn);
        // Switching on first turns the _chiselLoad toggle off if it is on, then starts the load
        // coroutine; switching off stops it.
        if (_isOn)
        {
            if (_chiselLoad.IsOn)
                _chiselLoad.ChangeState();
            _axialLoadChange = StartCoroutine(ChangeAxialLoad());
        }
        else
        {
            if (_axialLoadChange != null)
            {
                StopCoroutine(_axialLoadChange);
                _axialLoadChange = null;
            }
        }
    }


    IEnumerator ChangeAxialLoad()
    {
        // Direction and rate are fixed when the coroutine starts. Position 0 increases with kf 1,
        // other positions decrease with kf -1, and position 2 makes that -1.5, so moving the
        // toggle takes effect only after a restart.
        var increase = _toggleController.CurrentPosition == 0;
        float kf = increase ? 1 : -1;
        if (_toggleController.CurrentPosition == 2) kf *= 1.5f;

        var waiter = new WaitForSeconds(0.5f);
        while (true)
        {

            yield return waiter;
            if (increase)
            {
                // Load builds only once the winch is down to zero height; above that, each tick
                // lowers the winch by 0.25 instead.
                if (_winch.CurrentHigh <= 0)
                {
                    _axialLoad.OnValueChanged(Mathf.Max(0, _axialLoad.Value + kf * 0.25f));
                    if (_axialLoad.Value >= 25)
                    {
                        _axialLoad.OnValueChanged(25);
                        _bigAxialLoad.SetActive(true);
                        // Reaching the cap of 25 clamps the load, shows the warning and marks
                        // AxialLoadStep3 as -1 on the checklist.
                        _checkList.AxialLoadStep3 = -1;
                    }
                    else
                    {
                        _bigAxialLoad.SetActive(false);
                    }
                    _weightOnHook.OnValueChanged(_startWeight - _axialLoad.Value);
                    _logic.AxialLoadChanged(_axialLoad.Value);
                }
                else
                {
                    _winch.SetNewHigh(_winch.CurrentHigh - 0.25f * kf);
                }
            }
            else
            {
                // Unloading first removes load in steps of 0.25 (0.375 at position 2), floored at
                // 0, then raises the winch by the same step; e.g. 0.5 at position 2 goes to 0.125,
                // then 0, then the winch climbs 0.375 per tick.
                if (_axialLoad.Value > 0)
                {
                    _axialLoad.OnValueChanged(Mathf.Max(0, _axialLoad.Value + kf * 0.25f));
                    if (_axialLoad.Value >= 25)
                    {
                        _axialLoad.OnValueChanged(25);
                        _bigAxialLoad.SetActive(true);
                    }
                    else
                    {
                        _bigAxialLoad.SetActive(false);
                    }
                    _logic.AxialLoadChanged(_axialLoad.Value);
                    _weightOnHook.OnValueChanged(_startWeight - _axialLoad.Value);
                }
                else
                {
                    _winch.SetNewHigh(_winch.CurrentHigh - 0.25f * kf);
                }
            }

            // Listeners are notified every tick, whichever branch ran.
            _myEvent?.Invoke();
        }

    }
}
