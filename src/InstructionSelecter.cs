/*
 * Each Select call flips one assigned object between shown and hidden.
 */
using UnityEngine;

public class InstructionSelecter : MonoBehaviour
{
    [SerializeField] private GameObject _selectedGO;
    public void Select()
    {
        _selectedGO.SetActive(!_selectedGO.activeSelf);
    }
}
