/*
 * One wait of a Scenario_wait_group_values: the group waits until _value lies within A..B, bounds
 * included. Setup2 is called by the group as its step begins and activates this wait.
 */
using UnityEngine;

public class Scenario_wait_value : MonoBehaviour
{
    public Scenario_value _value;
    public float A;
    public float B;

    public void Setup2()
    {
        gameObject.SetActive(true);
    }
}
