/*
 * Lets the trainee pick a pump liner from five fixed options, indexed 0 to 4. It shows the
 * matching object and passes the chosen Bushing to the pump. Changes are refused while the pump
 * runs or once the supervisor has locked the choice.
 */
using System.Collections.Generic;
using UnityEngine;

public class PumpBushing : MonoBehaviour
{
    [SerializeField] private PumpMM _pump;
    [SerializeField] private List<GameObject> _enabledObjects;

    /// <summary>
    /// Index into the options list; the default 2 is the 160 entry.
    /// </summary>
    [SerializeField] private int _currentBushing = 2;

    private List<Bushing> _bushings;

    public bool IsChangeLocked { get; set; }

    public void SetPumpBushing(int index)
    {
        if (_pump.IsOn || IsChangeLocked)
        {
            return;
        }
        // Indices outside _enabledObjects are ignored, so a list shorter than five limits the
        // choices.
        if (index >= _enabledObjects.Count || index < 0)
        {
            return;
        }
        
        _currentBushing = index;
        foreach(var enabledObject in _enabledObjects)
        {
            enabledObject.SetActive(false);
        }
        _enabledObjects[index].SetActive(true);
        _pump.SetBushing(_bushings[_currentBushing]);
    }

    public void SetBushingSupervisor(int diameter)
    {
        GenerateBushings();
        int index = 0;
        // The last entry whose Diameter equals the argument wins. With no match, the index stays
        // 0, the 140 entry. The lock is set even if the pump was running and the change was
        // refused.
        for (int i = 0; i < _bushings.Count; i++)
        {
            if (_bushings[i].Diameter == diameter)
                index = i;
        }
        SetPumpBushing(index);
        IsChangeLocked = true;
    }

    private void Awake()
    {
        // Skips the default choice when the supervisor has already locked one before Awake.
        if (IsChangeLocked) return;
        GenerateBushings();
        SetPumpBushing(_currentBushing);
    }

    private void GenerateBushings()
    {
        _bushings = new List<Bushing>();
        _bushings.Add(new Bushing(140, 0.222f, 320));
        _bushings.Add(new Bushing(150, 0.255f, 275));
        _bushings.Add(new Bushing(160, 0.291f, 240));
        _bushings.Add(new Bushing(170, 0.328f, 210));
        _bushings.Add(new Bushing(180, 0.368f, 190));
    }
}
