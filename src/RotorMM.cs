/*
 * Keeps the last dial speed, rounded, and shows it on the rotation readout only while the rotor is
 * on. Switching off shows 0, and switching on restores the stored speed.
 */
using UnityEngine;

public class RotorMM : MonoBehaviour
{
    [SerializeField] private MenuValue _rotationSpeed;
    public MyEvent _myEvent;
    
    private bool _isOn;
    private int _speed;

    public bool IsOn { get { return _isOn; } }
    public void SpeedChanged(float speed)
    {
        _speed = Mathf.RoundToInt(speed);

        if (_isOn)
        {
            _rotationSpeed.OnValueChanged(_speed);
        }
    }
    public void ToggleStateChanged(bool state)
    {
        _isOn = state;

        _rotationSpeed.OnValueChanged(_isOn ? _speed : 0);
        _myEvent?.Invoke();
    }
}
