/*
 * Shows the given starting data of an exercise by writing each value of a
 * DampingListStartConditions object into the InputField with the same number. The numbers filled
 * here are different from the ones DampingListChecker scores, so the values the trainee must work
 * out are never written into the form. Only the text is set; nothing here locks the fields or
 * reads them back.
 */
using UnityEngine;
using UnityEngine.UI;

public class DampingListConditionSetter : MonoBehaviour
{
    [SerializeField] private InputField _1;
    [SerializeField] private InputField _2;
    [SerializeField] private InputField _5;
    [SerializeField] private InputField _6;
    [SerializeField] private InputField _7;
    [SerializeField] private InputField _8;
    [SerializeField] private InputField _9;
    [SerializeField] private InputField _10;
    [SerializeField] private InputField _11;
    [SerializeField] private InputField _12;
    [SerializeField] private InputField _13;
    [SerializeField] private InputField _14;
    [SerializeField] private InputField _15;
    [SerializeField] private InputField _16;
    [SerializeField] private InputField _17;
    [SerializeField] private InputField _18;
    [SerializeField] private InputField _19;
    [SerializeField] private InputField _21;
    [SerializeField] private InputField _23;
    [SerializeField] private InputField _24;
    [SerializeField] private InputField _26;
    [SerializeField] private InputField _27;
    [SerializeField] private InputField _33;
    [SerializeField] private InputField _36;
    [SerializeField] private InputField _42;
    [SerializeField] private InputField _52;
    [SerializeField] private InputField _56;
    [SerializeField] private InputField _57;
    [SerializeField] private InputField _58;


    /// <summary>
    /// Called from DampingListStartConditions.SetStartConditions with that object itself. Each call
    /// overwrites whatever the fields hold. Numbers are formatted with float.ToString() in the
    /// current culture, so under a culture with a comma separator 2.5 shows as "2,5".
    /// </summary>
    public void SetConditionsToMnemo(DampingListStartConditions startConditions)
    {
        _1.text = startConditions._1g.ToString();
        _2.text = startConditions._2g.ToString();
        _5.text = startConditions._5g.ToString();
        _6.text = startConditions._6g.ToString();
        _7.text = startConditions._7g.ToString();
        _8.text = startConditions._8g.ToString();
        _9.text = startConditions._9g.ToString();
        _10.text = startConditions._10g.ToString();
        _11.text = startConditions._11g.ToString();
        _12.text = startConditions._12g.ToString();
        _13.text = startConditions._13g.ToString();
        _14.text = startConditions._14g.ToString();
        _15.text = startConditions._15g.ToString();
        _16.text = startConditions._16g.ToString();
        // _17g to _19g are strings, so they are copied as they are, with no formatting.
        _17.text = startConditions._17g;
        _18.text = startConditions._18g;
        _19.text = startConditions._19g;
        _21.text = startConditions._21g.ToString();
        _23.text = startConditions._23g.ToString();
        _24.text = startConditions._24g.ToString();
        _26.text = startConditions._26g.ToString();
        _27.text = startConditions._27g.ToString();
        _33.text = startConditions._33g.ToString();
        _36.text = startConditions._36g.ToString();
        _42.text = startConditions._42g.ToString();
        _52.text = startConditions._52g.ToString();
        _56.text = startConditions._56g.ToString();
        _57.text = startConditions._57g.ToString();
        _58.text = startConditions._58g.ToString();
    }
}
