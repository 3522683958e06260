using UnityEngine;

#pragma warning disable 0649


public class ConditionsGNVP : MonoBehaviour
{
    [SerializeField] private PumpsLogic _mm;


    public float DeltaMechSpeedIndirect { get; private set; }
    public float WellDepthIndirect { get; private set; }
    public float DeltaGasContentIndirect { get; private set; }
    public float DeltaMechSpeedDirect { get; private set; }
    public float WellDepthDirect { get; private set; }
    public float DeltaGasContentDirect { get; private set; }
    public float DeltaTorqueMomentDirect { get; private set; }
    public float DeltaPressureDirect { get; private set; }
    public float DeltaFluidSpeedDirect { get; private set; }

    public float CriticalVolume { get; private  set; }
    public float ConductorDepth { get; private set; }
    public float MaxDensity { get; private set; }

    public bool IsSoft { get; private set; }

    public float PlastPressure { get; private set; }


    public void SetStartConditions(ConditionsDrillingCheckList conditionsCheckList)
    {
        DeltaMechSpeedIndirect = conditionsCheckList._deltaMechSpeedIndirect;
        WellDepthIndirect = conditionsCheckList._wellDepthIndirect;
        DeltaGasContentIndirect = conditionsCheckList._deltaGasContentIndirect;
        DeltaMechSpeedDirect = conditionsCheckList._deltaMechSpeedDirect;
        WellDepthDirect = conditionsCheckList._wellDepthDirect;
        DeltaGasContentDirect = conditionsCheckList._deltaGasContentDirect;
        DeltaTorqueMomentDirect = conditionsCheckList._deltaTorqueMomentDirect;
        DeltaPressureDirect = conditionsCheckList._deltaPressureDirect;
        DeltaFluidSpeedDirect = conditionsCheckList._deltaFluidSpeedDirect;
        // The critical volume is the direct-sign fluid-speed change times 300, so 0.5 gives 150.
        CriticalVolume = DeltaFluidSpeedDirect * 300;
        ConductorDepth = conditionsCheckList._conductorDepth;
        MaxDensity = conditionsCheckList._maxDensity;
        
        // True only for CloseParameter.Мягкий; every other value counts as a hard close.
        IsSoft = conditionsCheckList._closeParameter == CloseParameter.Мягкий;

        PlastPressure = conditionsCheckList._plastPressure;

        // Runs after every property has been assigned.
        _mm.CalculateMaxOverPressure();
    }
}
