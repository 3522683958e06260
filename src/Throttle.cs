/*
 * Two named integer constants whose values match the numbers in their names.
 */
using UnityEngine;

public enum Throttle
{
    _1 = 1,
    _2 = 2
}
