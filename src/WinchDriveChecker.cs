/*
 * Checks preventer states before the winch drive is used. If _pug or _preventerTrub is not open,
 * it shows an error and records -1 on the checklist for each preventer found closed,
 * _preventerGluh included. Otherwise it fires the success event and enables both helper buttons
 * only while the toggle is off.
 */
using UnityEngine;

public class WinchDriveChecker : MonoBehaviour
{
    [SerializeField] private PreventerState _pug;
    [SerializeField] private PreventerState _preventerTrub;
    [SerializeField] private PreventerState _preventerGluh;
    [SerializeField] private DrillingCheckList _checkList;
    [SerializeField] private GameObject _errorPug;
    [SerializeField] private NewButtonUI _helper1;
    [SerializeField] private NewButtonUI _helper2;
    [SerializeField] private ToggleState _toggle;

    public MyEvent _successEvent;

    public void CheckWinchDrive()
    {
        if (!_pug.IsOpen || !_preventerTrub.IsOpen)
        {
            _errorPug.SetActive(true);
            if (!_pug.IsOpen)
                _checkList.PVOPug = -1;

            if (!_preventerTrub.IsOpen)
                _checkList.PVOPPGTrub = -1;

            if (!_preventerGluh.IsOpen)
                _checkList.PVOPPGGluh = -1;
            return;
        }

        _successEvent?.Invoke();
        _helper1.SetEnabled(!_toggle.IsOn);
        _helper2.SetEnabled(!_toggle.IsOn);

    }
}
