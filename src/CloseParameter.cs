/*
 * Two named close modes with the integer values the report compares against.
 */
using UnityEngine;

public enum CloseParameter
{
    Жесткий = 0,
    Мягкий = 1
}
