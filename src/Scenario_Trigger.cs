/*
 * A scenario flag that waiters, toggles, preventers, input checks and signals switch on and off,
 * and that the checklists read.
 */
using UnityEngine;

public class Scenario_Trigger : MonoBehaviour
{
    public bool on;

    public void On()
    {
        on = true;
    }

    public void Off()
    {
        on = false;
    }
}
