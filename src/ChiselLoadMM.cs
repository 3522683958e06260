/*
 * Stores the toggle state; switching on also turns the winch drive off if it is on, then raises
 * myEvent.
 */
using UnityEngine;

public class ChiselLoadMM : MonoBehaviour
{
    [SerializeField] private ToggleState _winchDrive;
    public  MyEvent myEvent;
    private bool _isOn;
    public bool IsOn=>_isOn;

    
    public void StateChanged(bool state)
    {
        _isOn = state;
        if (_isOn&&_winchDrive.IsOn)
            _winchDrive.ChangeState();
        
        myEvent?.Invoke();
    }
}
