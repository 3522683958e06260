/*
 * Holds one exercise's data as values set in the Inspector and hands it out. The given values are
 * shown to the trainee through DampingListConditionSetter. The same object, passed by reference to
 * DampingListChecker, supplies the expected answers the trainee is scored against.
 * SetStartConditions must run before the checker's CheckDampingList, because that call is what
 * gives the checker its conditions. It also passes _4 to PumpsLogicSupervisor.SetCriticalPressure;
 * this is the same value that CheckInputValue4 compares with the trainee's floored entry.
 */
using UnityEngine;

public class DampingListStartConditions : MonoBehaviour
{
    /// <summary>
    /// These serialized private fields are edited in the Inspector and read at runtime only through
    /// the properties below, none of which has a setter.
    /// </summary>
    [SerializeField] private float _1;
    [SerializeField] private float _2;
    [SerializeField] private float _3;
    [SerializeField] private float _4;
    [SerializeField] private float _5;
    [SerializeField] private float _6;
    [SerializeField] private float _7;
    [SerializeField] private float _8;
    [SerializeField] private float _9;
    [SerializeField] private float _10;
    [SerializeField] private float _11;
    [SerializeField] private float _12;
    [SerializeField] private float _13;
    [SerializeField] private float _14;
    [SerializeField] private float _15;
    [SerializeField] private float _16;
    /// <summary>
    /// These three hold text and reach the form unformatted.
    /// </summary>
    [SerializeField] private string _17;
    [SerializeField] private string _18;
    [SerializeField] private string _19;
    [SerializeField] private float _21;
    [SerializeField] private float _22;
    [SerializeField] private float _23;
    [SerializeField] private float _24;
    [SerializeField] private float _25;
    [SerializeField] private float _26;
    [SerializeField] private float _27;
    [SerializeField] private float _28;
    [SerializeField] private float _29;
    [SerializeField] private float _30;
    [SerializeField] private float _31;
    [SerializeField] private float _33;
    [SerializeField] private float _34;
    [SerializeField] private float _36;
    [SerializeField] private float _37;
    [SerializeField] private float _38;
    [SerializeField] private float _39;
    [SerializeField] private float _40;
    [SerializeField] private float _42;
    [SerializeField] private float _43;
    [SerializeField] private float _44;
    [SerializeField] private float _45;
    [SerializeField] private float _46;
    [SerializeField] private float _47;
    [SerializeField] private float _48;
    [SerializeField] private float _49;
    [SerializeField] private float _50;
    [SerializeField] private float _51;
    [SerializeField] private float _52;
    [SerializeField] private float _53;
    [SerializeField] private float _54;
    [SerializeField] private float _55;
    [SerializeField] private float _56;
    [SerializeField] private float _57;
    [SerializeField] private float _58;
    [SerializeField] private float _63;
    [SerializeField] private float _66;
    [SerializeField] private float _70;
    [SerializeField] private float _71;
    [SerializeField] private float _72;
    [SerializeField] private DampingListConditionSetter _conditionSetter;
    [SerializeField] private DampingListChecker _dampingListChecker;
    [SerializeField] private PumpsLogicSupervisor _pumpsLogic;

    /// <summary>
    /// Read-only accessors. Because the checker keeps a reference to this component rather than the
    /// numbers, it reads whatever the fields hold at the moment of the check.
    /// </summary>
    public float _1g => _1;
    public float _2g => _2;
    public float _3g => _3;
    public float _4g => _4;
    public float _5g => _5;
    public float _6g => _6;
    public float _7g => _7;
    public float _8g => _8;
    public float _9g => _9;
    public float _10g => _10;
    public float _11g => _11;
    public float _12g => _12;
    public float _13g => _13;
    public float _14g => _14;
    public float _15g => _15;
    public float _16g => _16;
    public string _17g => _17;
    public string _18g => _18;
    public string _19g => _19;
    public float _21g => _21;
    public float _22g => _22;
    public float _23g => _23;
    public float _24g => _24;
    public float _25g => _25;
    public float _26g => _26;
    public float _27g => _27;
    public float _28g => _28;
    public float _29g => _29;
    public float _30g => _30;
    public float _31g => _31;
    public float _33g => _33;
    public float _34g => _34;
    public float _36g => _36;
    public float _37g => _37;
    public float _38g => _38;
    public float _39g => _39;
    public float _40g => _40;
    public float _42g => _42;
    public float _43g => _43;
    public float _44g => _44;
    public float _45g => _45;
    public float _46g => _46;
    public float _47g => _47;
    public float _48g => _48;
    public float _49g => _49;
    public float _50g => _50;
    public float _51g => _51;
    public float _52g => _52;
    public float _53g => _53;
    public float _54g => _54;
    public float _55g => _55;
    public float _56g => _56;
    public float _57g => _57;
    public float _58g => _58;
    public float _63g => _63;
    public float _66g => _66;
    public float _70g => _70;
    public float _71g => _71;
    public float _72g => _72;

    /// <summary>
    /// The form is filled first, then the checker receives this object, then the pump logic
    /// receives _4. Calling this again rewrites the form text and replaces any edits in those
    /// fields.
    /// </summary>
    public void SetStartConditions()
    {
        _conditionSetter.SetConditionsToMnemo(this);
        _dampingListChecker.SetConditions(this);
        _pumpsLogic.SetCriticalPressure(_4);
    }
}
