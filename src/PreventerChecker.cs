/*
 * Runs before a preventer closes. If either pump is running, it opens the report with the
 * checklist's point total, a true flag and a fixed failure message, and success is not raised.
 * Otherwise _successEvent fires.
 */
using Scenarios;
using UnityEngine;

public class PreventerChecker : MonoBehaviour
{
    [SerializeField] private PumpMM _pump1;
    [SerializeField] private PumpMM _pump2;
    [SerializeField] private Report _report;
    [SerializeField] private DrillingCheckList _checkList;

    public MyEvent _successEvent;

    public void Check()
    {
        if (_pump1.IsOn || _pump2.IsOn)
        {
            _report.gameObject.SetActive(true);
            _report.GenerateReport(_checkList.GetSumOfPoints(), true, "Попытка закрытия превентора с включенным насосом");
            return;
        }
        _successEvent?.Invoke();
    }
}
