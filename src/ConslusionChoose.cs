/*
 * Highlights one conclusion option by activating the object at the given index and deactivating
 * all the others; an index outside the list deactivates every object.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConslusionChoose : MonoBehaviour
{
    [SerializeField] private List<GameObject> _conclusionLightnings;

    public void ChooseConclusion(int index)
    {
        for (int i = 0; i < _conclusionLightnings.Count; i++)
            if (i == index)
                _conclusionLightnings[i].SetActive(true);
            else
                _conclusionLightnings[i].SetActive(false);
    }
}
