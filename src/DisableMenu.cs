/*
 * Shows or hides every listed menu object at once, in list order, whatever state each object is
 * in.
 */
using System.Collections.Generic;
using UnityEngine;

public class DisableMenu : MonoBehaviour
{
    [SerializeField] List<GameObject> _menuElements;


    public void DisableAll()
    {
        foreach (var element in _menuElements)
        {
            element.SetActive(false);
        }
    }
    public void EnableAll()
    {
        foreach (var element in _menuElements)
        {
            element.SetActive(true);
        }
    }
}
