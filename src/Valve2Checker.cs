using UnityEngine;

/// <summary>
/// Decides whether operating valve 2 counts as a success. Outside supervisor mode it always
/// succeeds; in supervisor mode it fails while either pump is running.
/// </summary>
public class Valve2Checker : MonoBehaviour
{
    [SerializeField] private PumpMM _pump1;
    [SerializeField] private PumpMM _pump2;
    public MyEvent _successfulEvent;
    public MyEvent _unsuccessfulEvent;

    public bool IsSupervisor { get; set; }
    
    public void Check()
    {   
        if (!IsSupervisor)
        {
            _successfulEvent?.Invoke();
        }
        else if (_pump1.IsOn || _pump2.IsOn)
        {
            _unsuccessfulEvent?.Invoke();
        }
        else
        {
            _successfulEvent?.Invoke();
        }
    }
}
