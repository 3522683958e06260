/*
 * Validates a rotor start: all three preventers must report open and at least one pump must be on
 * before _successEvent fires. Each closed preventer is marked -1 on the checklist and the
 * preventer error is shown. The pump check runs only when every preventer is open, so only one
 * kind of error appears per attempt.
 */
using UnityEngine.Events;
using UnityEngine;

public class RotorChecker : MonoBehaviour
{
    [SerializeField] private GameObject _errorPug;
    [SerializeField] private GameObject _errorPump;

    [SerializeField] private PumpMM _pump1;
    [SerializeField] private PumpMM _pump2;
    [SerializeField] private PreventerState _pug;
    [SerializeField] private PreventerState _preventerTrub;
    [SerializeField] private PreventerState _preventerGluh;

    [SerializeField] private DrillingCheckList _checkList;

    public MyEvent _successEvent;

    public void CheckBeforeStart()
    {
        if (!_pug.IsOpen || !_preventerTrub.IsOpen || !_preventerGluh.IsOpen)
        {
            _errorPug.SetActive(true);
            if (!_pug.IsOpen)
            {
                _checkList.PVOPug = -1;
            }

            if (!_preventerTrub.IsOpen)
            {
                _checkList.PVOPPGTrub = -1;
            }

            if (!_preventerGluh.IsOpen)
            {
                _checkList.PVOPPGGluh = -1;
            }

            return;
        }

        if (!_pump1.IsOn && !_pump2.IsOn)
        {
            _errorPump.SetActive(true);

            _checkList.RotorStep3 = -1;

            return;
        }

        _successEvent?.Invoke();
    }
}
