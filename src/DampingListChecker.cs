/*
 * Scores a trainee's entered answers against the expected values of a DampingListStartConditions
 * object and adds the points to the SupervisorCheckList total. Each field is locked after it is
 * read, so it cannot be edited again. SetConditions must be called before CheckDampingList;
 * otherwise every check dereferences a null _conditions. A comma is read as the decimal point, as
 * the dot is, and text that fails to parse scores nothing.
 * A wrong or unreadable entry in _4 or _63 also sets _isProval, which decides whether
 * CheckDampingList ends by calling ProvalDumpingList or by enabling the supervisor buttons.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class DampingListChecker : MonoBehaviour
{
    private DampingListStartConditions _conditions;

    [SerializeField] private InputField _3;
    [SerializeField] private InputField _4;
    [SerializeField] private InputField _22;
    [SerializeField] private InputField _25;
    [SerializeField] private InputField _28;
    [SerializeField] private InputField _29;
    [SerializeField] private InputField _30;
    [SerializeField] private InputField _31;
    [SerializeField] private InputField _34;
    [SerializeField] private InputField _37;
    [SerializeField] private InputField _38;
    [SerializeField] private InputField _39;
    [SerializeField] private InputField _40;
    [SerializeField] private InputField _43;
    [SerializeField] private InputField _44; 
    [SerializeField] private InputField _45;
    [SerializeField] private InputField _46;
    [SerializeField] private InputField _47;
    [SerializeField] private InputField _48;
    [SerializeField] private InputField _49;
    [SerializeField] private InputField _50;
    [SerializeField] private InputField _51;
    [SerializeField] private InputField _53;
    [SerializeField] private InputField _54;
    [SerializeField] private InputField _55;
    [SerializeField] private InputField _63;
    [SerializeField] private InputField _66;
    [SerializeField] private InputField _70;
    [SerializeField] private InputField _71;
    [SerializeField] private InputField _72;
    [SerializeField] private SupervisorCheckList _checkList;
    [SerializeField] private EnableButtonsForSuppervisor _buttonEnabler;
    /// <summary>
    /// Becomes true only in CheckInputValue4 and CheckInputValue63, on a failed parse or a
    /// mismatch.
    /// </summary>
    private bool _isProval;

    /// <summary>
    /// float.Parse throws a FormatException when the text is empty or not a number, so these
    /// properties need a field that already holds a number; a comma or a dot is the decimal point.
    /// </summary>
    public float _4Value => float.Parse(_4.text.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture);
    public float _63Value => float.Parse(_63.text.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture);

    /// <summary>
    /// Each call adds to the total without clearing it. A fully correct form adds 22.5 points: 23
    /// range checks at 0.5, two rounded-up checks at 2, _3, _4 and _63 at 2 each, and _71 and _72
    /// at 0.5 each. The branch at the end reads _isProval only after every check has run.
    /// </summary>
    public void CheckDampingList()
    {
        CheckInputValue3();
        CheckInputValue4();
        // The last argument is the allowed absolute difference, which is 10, 20, 30 or 5 depending
        // on the field.
        CheckInputValueInt(_22, _conditions._22g, 10);
        CheckInputValueInt(_25, _conditions._25g, 10);
        CheckInputValueInt(_28, _conditions._28g, 10);
        CheckInputValueInt(_34, _conditions._34g, 10);
        CheckInputValueInt(_37, _conditions._37g, 10);
        CheckInputValueInt(_43, _conditions._43g, 10);
        CheckInputValueInt(_29, _conditions._29g, 20);
        CheckInputValueInt(_38, _conditions._38g, 20);
        CheckInputValueInt(_46, _conditions._46g, 20);
        CheckInputValueInt(_49, _conditions._49g, 30);
        CheckInputValueInt(_54, _conditions._54g, 30);
        CheckInputValueInt(_30, _conditions._30g, 5);
        CheckInputValueInt(_39, _conditions._39g, 5);
        CheckInputValueInt(_47, _conditions._47g, 5);
        CheckInputValueInt(_44, _conditions._44g, 5);
        CheckInputValueInt(_50, _conditions._50g, 5);
        CheckInputValueInt(_53, _conditions._53g, 5);
        CheckInputValueInt(_55, _conditions._55g, 5);
        CheckInputValueInt(_31, _conditions._31g, 5);
        CheckInputValueInt(_40, _conditions._40g, 5);
        CheckInputValueInt(_45, _conditions._45g, 5);
        CheckInputValueInt(_48, _conditions._48g, 5);
        CheckInputValueInt(_51, _conditions._51g, 5);
        CheckInputValueToOverInt(_66, _conditions._66g);
        CheckInputValueToOverInt(_70, _conditions._70g);
        CheckInputValue63();
        CheckInputValue71();
        CheckInputValue72();
        if(_isProval)
        {
            _checkList.ProvalDumpingList();
        }
        else
        {
            _buttonEnabler.EnableButtons();
        }
    }

    public void SetConditions(DampingListStartConditions dampingListStartConditions)
    {
        _conditions = dampingListStartConditions;
    }

    private void CheckInputValue72()
    {
        if (float.TryParse(_72.text.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out float result))
        {
            // Accepted within 0.01 of the expected value for 0.5 points; an unparseable entry just
            // scores nothing.
            if (Math.Abs(result - _conditions._72g) < 0.01f)
            {
                _checkList.DumpingList += 0.5f;
            }
        }
        _72.interactable = false;
    }

    private void CheckInputValue71()
    {
        if (float.TryParse(_71.text.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out float result))
        {
            // Tighter tolerance than _72: the entry must be within 0.001.
            if (Math.Abs(result - _conditions._71g) < 0.001f)
            {
                _checkList.DumpingList += 0.5f;
            }
        }
        _71.interactable = false;
    }

    private void CheckInputValue63()
    {
        if (float.TryParse(_63.text.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out float result))
        {
            // Needs a match within 0.0001 for 2 points; anything else, including empty text, sets
            // _isProval.
            if (Math.Abs(result - _conditions._63g) < 0.0001f)
            {
                _checkList.DumpingList += 2f;
            }
            else
            {
                _isProval = true;
            }
        }
        else
        {
            _isProval = true;
        }
        _63.interactable = false;
    }

    private void CheckInputValue4()
    {
        if (float.TryParse(_4.text.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out float result))
        {
            // Only the whole part of the entry counts: 57.8 floors to 57 and passes if the
            // expected value is 57, while 56.99 floors to 56 and fails, which sets _isProval.
            if (Math.Abs(Mathf.Floor(result)  - _conditions._4g) < 0.01f)
            {
                _checkList.DumpingList += 2f;
            }
            else
            {
                _isProval = true;
            }
        }
        else
        {
            _isProval = true;
        }
        _4.interactable = false;
    }

    private void CheckInputValue3()
    {
        if (float.TryParse(_3.text.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out float result))
        {
            // Truncates to two decimals before comparing: 1.239 × 100 + 0.001 = 123.901, which
            // floors to 123 and gives 1.23. The added 0.001 keeps a product such as 1.23 × 100
            // from landing just under 123 in float arithmetic and dropping to 1.22.
            if (Math.Abs(Mathf.Floor(result * 100 + 0.001f) / 100 - _conditions._3g) < 0.001f)
            {
                _checkList.DumpingList += 2f;
            }
        }
        _3.interactable = false;
    }

    private void CheckInputValueToOverInt(InputField inputField, float neededValue)
    {
        if (float.TryParse(inputField.text.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out float result))
        {
            // Both sides are rounded up before comparing, so 12.1 and 12.7 both become 13 and
            // match, while 12.0 against 12.7 gives 12 versus 13 and scores nothing.
            if (Math.Abs(Mathf.Ceil(result) - Mathf.Ceil(neededValue)) <= 0.001)
            {
                _checkList.DumpingList += 2f;
            }
        }
        inputField.interactable = false;
    }

    private void CheckInputValueInt(InputField inputField, float neededValue, int diff)
    {
        // With NumberStyles.Any, int.TryParse accepts a zero fraction such as "95.0" but rejects
        // "95.5", which scores nothing. With an expected 100 and diff 10, entries from 90 to 110
        // earn 0.5.
        if (int.TryParse(inputField.text.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out int result))
        {
            if (Math.Abs(result - neededValue) <= diff)
            {
                _checkList.DumpingList += 0.5f;
            }
        }
        inputField.interactable = false;
    }
}
