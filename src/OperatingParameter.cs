/*
 * Shows the _lightning object while this component is enabled and hides it while disabled.
 */
using UnityEngine;

public class OperatingParameter : MonoBehaviour
{
    [SerializeField] private GameObject _lightning;

    private void OnEnable()
    {
        _lightning.SetActive(true);
    }

    private void OnDisable()
    {
        _lightning.SetActive(false);
    }
}
