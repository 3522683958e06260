/*
 * Serializable UnityEvent subclasses, so float, bool and parameterless events can be wired in the
 * Inspector.
 */
using UnityEngine.Events;

[System.Serializable]
public class FloatEvent : UnityEvent<float> { }

[System.Serializable]
public class BoolEvent : UnityEvent<bool> { }

[System.Serializable]
public class MyEvent : UnityEvent { }
