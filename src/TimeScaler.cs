using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sets the simulation speed by writing Time.timeScale from a fixed list of factors and highlights
/// the matching button.
/// </summary>
public class TimeScaler : MonoBehaviour
{
    [SerializeField] private List<GameObject> _greenButtons;
    [SerializeField] private int _currentIndex;
    /// <summary>
    /// Indices 0 to 4 give 1x, 2x, 10x, 20x and 50x. _greenButtons needs one entry per factor.
    /// </summary>
    private List<int> _scaleFactors = new List<int>() { 1,2, 10, 20, 50};

    public int ScaleFactor => _scaleFactors[_currentIndex];

    public void SetScaleFactor(int index)
    {
        // Does nothing while the application is paused, so a speed change cannot overwrite the
        // pause's time scale.
        if (PauseApplication.IsApplicationPause)
        {
            return;
        }
        _greenButtons[_currentIndex].SetActive(false);
        _currentIndex = index;
        _greenButtons[_currentIndex].SetActive(true);
        Time.timeScale = _scaleFactors[_currentIndex];
    }

    /// <summary>
    /// Applies the start index from the inspector when the object wakes.
    /// </summary>
    private void Awake()
    {
        SetScaleFactor(_currentIndex);
    }
}
