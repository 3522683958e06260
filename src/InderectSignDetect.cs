/*
 * Records whether an indirect overflow sign was detected. If output was enabled before Start ran,
 * it appends a line half a second later saying whether the sign was found.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InderectSignDetect : MonoBehaviour
{
    [SerializeField] private Text _textToOutput;

    private bool _isIndirectSignDetected;
    private bool _outputInformation;

    public void Detect()
    {
        _isIndirectSignDetected = true;
    }

    public void SetOutput(bool value)
    {
        _outputInformation = value;
    }

    void Start()
    {
        // Start runs once, so SetOutput must be called before the component starts for any line to
        // be written.
        if (_outputInformation)
            StartCoroutine(Wait(0.5f));
    }

    private IEnumerator Wait(float delay)
    {
        yield return new WaitForSeconds(delay);
        // The flag is never cleared, so any Detect call made before this point counts.
        if (_isIndirectSignDetected)
        {
            _textToOutput.text += Environment.NewLine + "Косвенный признак перелива (увеличение скорости проходки) был обнаружен.";
        }
        else
        {
            _textToOutput.text += Environment.NewLine + "Косвенный признак перелива (увеличение скорости проходки) не был обнаружен.";
        }
        
    }
}
