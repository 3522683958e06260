/*
 * Whenever this object is disabled, it hides all listed sub-menus, so none are still open when it
 * is shown again.
 */
using System.Collections.Generic;
using UnityEngine;

public class DisableSubMenu : MonoBehaviour
{
    [SerializeField] List<GameObject> _subMenus;

    private void OnDisable()
    {
        foreach (var item in _subMenus)
        {
            item.SetActive(false);
        }
    }
}
