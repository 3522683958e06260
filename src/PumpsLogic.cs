/*
 * Simulates a two-pump drilling circulation panel frame by frame. While the manifold is still
 * filling, the running pumps' flow drains a fixed remaining volume and moves the level gauge. Once
 * it is full, per-pump outflow and pipe pressure are cached, and they ramp down to zero after a
 * pump is switched off. While circulating with the well not sealed, it derives penetration rate,
 * torque, depth, gas content and over-pressure, and raises indirect and then direct kick signs at
 * configured depths. It ends with a report on excess over-pressure or critical inflow, and hands
 * off once to stabilization when a direct sign is present and the well is sealed. ChangeState must
 * run on every pump change, because it snapshots the values that the ramps start from.
 */
using Scenarios;
using UnityEngine;

/// <summary>
/// Most members return at once when IsSupervisor is set, so in that mode the panel only shows what
/// other code sets.
/// </summary>
public class PumpsLogic : MonoBehaviour
{
    [SerializeField] private PumpMM _pump1;
    [SerializeField] private PumpMM _pump2;
    [SerializeField] private MenuValue _fluidIn;
    [SerializeField] private MenuValue _fluidOut;
    [SerializeField] private MenuValue _pTrub;
    [SerializeField] private MenuValue _fluidLevel;
    [SerializeField] private MenuValue _mechanicalSpeed;
    [SerializeField] private MenuValue _gasContent;
    [SerializeField] private MenuValue _torqueMoment;
    [SerializeField] private MenuValue _rotationSpeed;
    [SerializeField] private MenuValue _axialLoad;
    [SerializeField] private MenuValue _wellDepth;

    [SerializeField] private ChiselLoadMM _chiselLoad;
    [SerializeField] private MenuValue _weightOnHook;
    [SerializeField] private ConditionsGNVP _conditionsGNVP;
    [SerializeField] private PreventerState _pug;
    [SerializeField] private PreventerState _preventerTrub;
    [SerializeField] private PreventerState _preventerGluh;

    [SerializeField] private Report _report;

    [SerializeField] private PressureSensorAnalog _ringSpacePressure;
    [SerializeField] private PressureSensorAnalog _pipePressure;

    [SerializeField] private RadialController _throttle;

    [SerializeField] private StabilizationPressure _stabilization;

    [SerializeField] private DrillingCheckList _checkList;
    [SerializeField] private Conditions _conditions;

    [SerializeField] private InputCheckClass _pritokInput;
    [SerializeField] private InputCheckClass _rashodInput;
    [SerializeField] private InputCheckClass _solutionDensityInput;
    [SerializeField] private InputCheckClass _trubPressureInput;
    [SerializeField] private InputCheckClass _zatrubPressureInput;
    [SerializeField] private InputCheckClass _wellDepthInput;
    [SerializeField] private TimeScript _time;
    [SerializeField] private MenuValue _annularPressure;

    [SerializeField] private InputCheckClass _gasContentInput;
    [SerializeField] private InputCheckClass _mechanicalSpeedInput;

    private float _fluidInValue;
    private float _fluidOutValue1;
    private float _fluidOutValue2;
    private float _pTrubValue1;
    private float _pTrubValue2;
    /// <summary>
    /// Always used divided by 1000 as a relative density factor, so 1100 scales pressures by 1.1.
    /// </summary>
    private float _fluidDensity = 1100;
    /// <summary>
    /// Volume still to be pumped before circulation starts; the level gauge reads (vol − 1500) /
    /// 1000, so it goes from 0 at the start, through −0.75 at vol 750, to −1.5 when full.
    /// </summary>
    private float _manifoldVolume = 1500;

    private bool _isManifoldFull;
    /// <summary>
    /// True when any one of the three preventers is closed, not all of them.
    /// </summary>
    private bool IsPreventerClosed => !_pug.IsOpen || !_preventerTrub.IsOpen || !_preventerGluh.IsOpen;
    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, a soft shut-in also needs the throttle below 0.5,
    /// while a hard shut-in needs only a closed preventer.
    /// </summary>
    public bool IsWellSealed => _conditionsGNVP.IsSoft && _throttle.currentValue < 0.5f && IsPreventerClosed || !_conditionsGNVP.IsSoft && IsPreventerClosed;
    public bool IsManifoldFull => _isManifoldFull;

    private bool _isPump1On;
    private bool _isPump2On;

    /// <summary>
    /// Values captured at the moment a pump is switched off, and again whenever its pressure ramp
    /// restarts; the Update lerps run from these to zero.
    /// </summary>
    private float _oldPTrub1;
    private float _oldPTrub2;
    private float _oldFluidOut1;
    private float _oldFluidOut2;

    private bool _pump1Decrease;
    private bool _pump2Decrease;

    /// <summary>
    /// The flow timers drive a fixed 10-second ramp; the pressure timers run against the
    /// *PressureMax durations, which are pressure / 5, so 40 units of pressure takes 8 s.
    /// </summary>
    private float _timer1;
    private float _timer2;
    private float _timer1Pressure;
    private float _timer2Pressure;

    private float _timer1PressureMax;
    private float _timer2PressureMax;

    /// <summary>
    /// Set from AxialLoadChanged as load × 5 and added straight into the pipe pressure.
    /// </summary>
    private float _pressureOfAxialLoad;

    private float _mechanicalSpeedValue;
    private float _gasContentValue;
    private float _torqueMomentValue;

    /// <summary>
    /// Accumulates frame time; depth and the values tied to it update only after more than 2 s have
    /// built up.
    /// </summary>
    private float _timerForDepth;

    public bool IsSupervisor { get; set; }

    private bool _isIndirectSignDetected;
    private bool _isDirectSignDetected;

    /// <summary>
    /// Inflow volume added since the direct sign, counted only while the well is unsealed; it is
    /// compared with CriticalVolume.
    /// </summary>
    private float _gnvpAddedFluid;

    private bool _isEnd;

    /// <summary>
    /// Builds up while pumping against a closed preventer and resets to zero when all preventers
    /// are open or no pump runs; reaching _maxOverPressure ends the exercise.
    /// </summary>
    private float _overPressure;
    private float _maxOverPressure;

    public bool IsDirectSignDetected => _isDirectSignDetected;
    public bool IsIndirectSignDetected => _isIndirectSignDetected;

    /// <summary>
    /// One-shot latch so the stabilization hand-off in Update happens only once.
    /// </summary>
    private bool _isStabilizationStart;

    private void Update()
    {
        if(IsSupervisor)
        {
            return;
        }
        if(PauseApplication.IsApplicationPause)
        {
            return;
        }
        if(_isEnd)
        {
            return;
        }

        // Once full, this branch only animates the switch-off ramps; pump starts and speed changes
        // are handled by ChangeState.
        if (_isManifoldFull)
        {
            if (_pump1Decrease || _pump2Decrease)
            {
                if (_pump1Decrease)
                {
                    _timer1 += Time.deltaTime;
                    _timer1Pressure += Time.deltaTime;
                    // Mathf.Lerp clamps t to 1, so the flow lands exactly on 0 after 10 s, which
                    // lets the equality test below end the ramp.
                    _fluidOutValue1 = Mathf.Lerp(_oldFluidOut1, 0, _timer1 / 10f);
                    _pTrubValue1 = Mathf.Lerp(_oldPTrub1, 0, _timer1Pressure / _timer1PressureMax);
                    ShowValues();
                    if (_fluidOutValue1 == 0 && _pTrubValue1 == 0)
                    {
                        _pump1Decrease = false;
                        // While both pumps were ramping, each duration came from their combined
                        // pressure; when this one finishes, the other's ramp restarts from its own
                        // current pressure, with a duration from it.
                        if (_pump2Decrease)
                        {
                            _oldPTrub2 = _pTrubValue2;
                            _timer2Pressure = 0;
                            _timer2PressureMax = _pTrubValue2 / 5;

                        }
                    }

                }
                else
                {
                    // Clears the timers of a pump that is not ramping, so its next switch-off
                    // starts from t = 0.
                    _timer1 = 0;
                    _timer1Pressure = 0;
                }

                if (_pump2Decrease)
                {
                    _timer2 += Time.deltaTime;
                    _timer2Pressure += Time.deltaTime;
                    _fluidOutValue2 = Mathf.Lerp(_oldFluidOut2, 0, _timer2 / 10f);
                    _pTrubValue2 = Mathf.Lerp(_oldPTrub2, 0, _timer2Pressure / _timer2PressureMax);
                    ShowValues();
                    if (_fluidOutValue2 == 0 && _pTrubValue2 == 0)
                    {
                        _pump2Decrease = false;
                        if (_pump1Decrease)
                        {
                            _oldPTrub1 = _pTrubValue1;
                            _timer1Pressure = 0;
                            _timer1PressureMax = _pTrubValue1 / 5;
                        }
                    }
                }
                else
                {
                    _timer2 = 0;
                    _timer2Pressure = 0;
                }
            }
            else
            {
                _timer1 = 0;
                _timer2 = 0;
                _timer1Pressure = 0;
                _timer2Pressure = 0;
            }
        }
        else
        {

            if (_pump1.IsOn || _pump2.IsOn)
            {
                var fluidInSpeed = 0f;

                if (_pump1.IsOn)
                {
                    // QBushing × Speed is treated as volume per second here, because it is
                    // multiplied by deltaTime and subtracted from the remaining volume.
                    fluidInSpeed += _pump1.CurrentBushing.QBushing * _pump1.Speed;
                }
                if (_pump2.IsOn)
                {
                    fluidInSpeed += _pump2.CurrentBushing.QBushing * _pump2.Speed;
                }

                _manifoldVolume -= Time.deltaTime * fluidInSpeed;

                // Overshoot is clamped to 0. All flows and pressures are computed at once so the
                // gauges jump to circulating values, and the checklist step is marked done.
                if (_manifoldVolume <= 0)
                {
                    _manifoldVolume = 0;
                    _isManifoldFull = true;
                    CalculateFluidInSpeed();
                    CalculateFluidOutSpeed1();
                    CalculateFluidOutSpeed2();
                    CalculatePTrub1();
                    CalculatePTrub2();
                    ShowValues();
                    _checkList.IsManioldPumpingChecked = true;
                }
                _fluidLevel.OnValueChanged((-1500f + _manifoldVolume) / 1000f);
            }
        }

        // Hand-off happens once; the early return skips drilling this frame, and later frames skip
        // the drilling block because the well stays sealed.
        if (!_isStabilizationStart && _isDirectSignDetected && IsWellSealed)
        {
            _isStabilizationStart = true;
            _fluidOut.OnValueChanged(0);
            SetNeededPritokInput();
            // Example: density 1100 gives 1.1, depth 3000 and added fluid 600 give 3000 − 10 =
            // 2990, so the result is PlastPressure − 0.1 × 1.1 × 2990 = PlastPressure − 328.9.
            var minPritok = _conditionsGNVP.PlastPressure - 0.1f * (_fluidDensity / 1000) * (_conditionsGNVP.WellDepthDirect - _gnvpAddedFluid / 60);
            _stabilization.StartStabilization(minPritok);
            return;
        }


        // Drilling, sign detection and failure checks run only while circulating and not shut in.
        if (_isManifoldFull && !IsWellSealed)
        {
            if ((_isPump1On && _pump1.Speed > 0) || (_isPump2On && _pump2.Speed > 0))
            {
                if (IsPreventerClosed)
                {
                    // Rate per pump is MaxPressure × (Speed / 60) / 125 per second; MaxPressure 20
                    // at Speed 125 adds about 0.33 per second.
                    _overPressure += _pump1.CurrentBushing.MaxPressure * (_pump1.Speed * Time.deltaTime / 60) / 125 + _pump2.CurrentBushing.MaxPressure * (_pump2.Speed * Time.deltaTime / 60) / 125;
                }
                else
                {
                    _overPressure = 0;
                }
                // A limit of zero or less, such as when the fluid density is at or above
                // MaxDensity, is met on the first pumping frame, even with preventers open.
                if (_overPressure >= _maxOverPressure)
                {
                    _report.gameObject.SetActive(true);
                    _report.GenerateReport(_checkList.GetSumOfPoints(), true, "Гидроразрыв пласта.");
                    _isEnd = true;
                }

                // The enclosing condition guarantees a positive speed, so the 0.368-weighted
                // denominator is never zero. Rate scales with rotation, axial load and flow per
                // stroke, is inverse to density, and is raised by ((s1 + s2) / 125)^0.6.
                _mechanicalSpeedValue = _rotationSpeed.Value * 60 * _axialLoad.Value * 0.00015f * (1000 / _fluidDensity) *
                ((_pump1.CurrentBushing.QBushing * _pump1.Speed + _pump2.CurrentBushing.QBushing * _pump2.Speed) /
                (0.368f * _pump1.Speed + 0.368f * _pump2.Speed)) * Mathf.Pow((_pump1.Speed / 125f + _pump2.Speed / 125f), 0.6f);
                // The bump applies only while already drilling above 0.1, so a stopped bit shows
                // no rate.
                if (_isIndirectSignDetected && _mechanicalSpeedValue > 0.1f)
                {
                    _mechanicalSpeedValue += _conditionsGNVP.DeltaMechSpeedIndirect;
                }

            }
            else
            {
                _overPressure = 0;
                _mechanicalSpeedValue = 0;
            }
            if (_isDirectSignDetected)
            {
                if(!IsWellSealed)
                {
                    if (_mechanicalSpeedValue > 0.1f)
                        _mechanicalSpeedValue += _conditionsGNVP.DeltaMechSpeedDirect;
                }
            }
            _mechanicalSpeed.OnValueChanged(_mechanicalSpeedValue);

            // 125 / Speed, or 0 for a stopped pump, which avoids division by zero in the torque
            // power term.
            var pump1Koef1 = _pump1.Speed > 0 ? 125f / _pump1.Speed : 0;
            var pump2Koef1 = _pump2.Speed > 0 ? 125f / _pump2.Speed : 0;

            if ((_isPump1On && _pump1.Speed > 0) || (_isPump2On && _pump2.Speed > 0))
            {
                // Torque grows with rotation, axial load^1.2 and density, and uses the inverse of
                // the flow ratio used for penetration rate.
                _torqueMomentValue = _rotationSpeed.Value / 200f * Mathf.Pow(_axialLoad.Value, 1.2f) * (_fluidDensity / 1000) *
                                     ((0.368f * _pump1.Speed + 0.368f * _pump2.Speed) /
                                     (_pump1.CurrentBushing.QBushing * _pump1.Speed + _pump2.CurrentBushing.QBushing * _pump2.Speed)) * Mathf.Pow((pump1Koef1 + pump2Koef1), 0.2f);

                if (_isDirectSignDetected)
                {
                    _torqueMomentValue += _conditionsGNVP.DeltaTorqueMomentDirect;
                }
            }
            else
            {
                _torqueMomentValue = 0;
            }

            // Keeps torque non-negative whatever delta was added.
            if (_torqueMomentValue < 0)
            {
                _torqueMomentValue = 0;
            }

            _torqueMoment.OnValueChanged(_torqueMomentValue);

            _timerForDepth += Time.deltaTime;

            if (_timerForDepth > 2)
            {
                // Rate is treated as per hour: 18 over 2.01 s adds about 0.01 depth.
                var wellDepthDelta = _mechanicalSpeedValue * _timerForDepth / 3600f;
                _wellDepth.OnValueChanged(_wellDepth.Value + wellDepthDelta);
                // Both checks use the new depth. Once a sign is set, nothing shown clears it, and
                // the direct sign also disables the _pug preventer.
                if (_wellDepth.Value >= _conditionsGNVP.WellDepthIndirect)
                {
                    _isIndirectSignDetected = true;
                }
                if (_wellDepth.Value >= _conditionsGNVP.WellDepthDirect)
                {
                    _isDirectSignDetected = true;

                    _pug.DisablePreventer();
                }

                // Drilling lowers the level by 0.05 per unit of depth drilled.
                _fluidLevel.OnValueChanged(_fluidLevel.Value - 0.05f * wellDepthDelta);

                // Baseline gas content rises 0.6 per unit below 2800 and is negative above it, for
                // example 30 at 2850.
                _gasContentValue = (_wellDepth.Value - 2800) * 0.6f;

                if (_isIndirectSignDetected)
                {
                    _gasContentValue += _conditionsGNVP.DeltaGasContentIndirect;
                }

                if (_isDirectSignDetected)
                {
                    _gasContentValue += _conditionsGNVP.DeltaGasContentDirect;
                }

                _gasContent.OnValueChanged(_gasContentValue);

                // Without the chisel-load control the load bleeds off by the depth drilled,
                // floored at 0, and hook weight is shown as 100 minus the load.
                if (!_chiselLoad.IsOn)
                {
                    _axialLoad.OnValueChanged(Mathf.Max(0, _axialLoad.Value - wellDepthDelta));
                    _weightOnHook.OnValueChanged(100 - _axialLoad.Value);
                }

                if (_isDirectSignDetected)
                {
                    if(!IsWellSealed)
                    {
                        // Inflow is the direct-sign inflow rate times the same elapsed time used
                        // for depth; the level rises by that volume / 1000.
                        var addedFluidDelta = _conditionsGNVP.DeltaFluidSpeedDirect * _timerForDepth;
                        _gnvpAddedFluid += addedFluidDelta;
                        _fluidLevel.OnValueChanged(_fluidLevel.Value + addedFluidDelta / 1000);
                        if (_gnvpAddedFluid >= _conditionsGNVP.CriticalVolume)
                        {
                            _report.gameObject.SetActive(true);
                            _report.GenerateReport(_checkList.GetSumOfPoints(), true, "Получен критический объем притока.");
                            _isEnd = true;
                        }
                    }
                }
                // Reset only after every use of the elapsed time in this step.
                _timerForDepth = 0;

                // Expected answers are captured one depth step after detection, because on the
                // detection step the rate and outflow shown were computed before the sign deltas
                // applied.
                if (_isIndirectSignDetected)
                {
                    if (!_valueSetted1 && _iteration1Completed)
                    {
                        SetNeededInputValues1();
                        _valueSetted1 = true;
                    }
                    else if (!_iteration1Completed)
                    {
                        _iteration1Completed = true;
                    }
                }

                if (_isDirectSignDetected)
                {
                    if (!_valueSetted2 && _iteration2Completed)
                    {
                        _valueSetted2 = true;
                        SetNeededValues2();
                    }
                    else if (!_iteration2Completed)
                    {
                        _iteration2Completed = true;
                    }
                }
            }

            // Runs every drilling frame so the kick deltas and over-pressure reach the gauges.
            ShowValues();
        }
    }

    /// <summary>
    /// Each is set once and never cleared in this class, so expected answers are recorded a single
    /// time.
    /// </summary>
    private bool _valueSetted1;
    private bool _valueSetted2;

    private bool _iteration1Completed;
    private bool _iteration2Completed;

    /// <summary>
    /// A new density changes the over-pressure limit and every pressure, so both are recomputed.
    /// </summary>
    public void ChangeFluidDensity(float density)
    {
        if(IsSupervisor)
        {
            return;
        }
        _fluidDensity = density;
        CalculateMaxOverPressure();
        ChangeState();
    }

    /// <summary>
    /// Detects pump switch-on and switch-off by comparing each pump's IsOn with the state cached at
    /// the end of the previous call.
    /// </summary>
    public void ChangeState()
    {
        if(IsSupervisor)
        {
            return;
        }
        // When switched off, the current values become the ramp start. If the other pump is also
        // ramping, its ramp restarts from its current pressure, and both durations use the
        // combined pressure so they end together, for example (30 + 20) / 5 = 10 s for each.
        if (_isPump1On && !_pump1.IsOn)
        {
            _oldPTrub1 = _pTrubValue1;
            _oldFluidOut1 = _fluidOutValue1;
            _timer1PressureMax = _pump2Decrease ? (_pTrubValue2 + _pTrubValue1) / 5 : _pTrubValue1 / 5;
            if (_pump2Decrease)
            {
                _oldPTrub2 = _pTrubValue2;
                _timer2PressureMax = (_pTrubValue2 + _pTrubValue1) / 5;
                _timer2Pressure = 0;
            }
            // These recomputes zero pump 1's live values, and the Update lerp then drives them
            // from the snapshot.
            CalculateFluidInSpeed();
            CalculateFluidOutSpeed1();
            CalculatePTrub1();
            _pump1Decrease = true;
        }
        else if (_pump1.IsOn && !_isPump1On)
        {
            _oldPTrub1 = 0;
            _oldFluidOut1 = 0;
            CalculateFluidInSpeed();
            CalculateFluidOutSpeed1();
            CalculatePTrub1();
            _pump1Decrease = false;
            if (_pump2Decrease)
            {
                _oldPTrub2 = _pTrubValue2;
                _timer2Pressure = 0;
                _timer2PressureMax = _pTrubValue2 / 5;
            }
        }

        if (_isPump2On && !_pump2.IsOn)
        {
            _oldPTrub2 = _pTrubValue2;
            _oldFluidOut2 = _fluidOutValue2;
            _timer2PressureMax = _pump1Decrease ? (_pTrubValue2 + _pTrubValue1) / 5 : _pTrubValue2 / 5;
            if (_pump1Decrease)
            {
                _oldPTrub1 = _pTrubValue1;
                _timer1PressureMax = (_pTrubValue2 + _pTrubValue1) / 5;
                _timer1Pressure = 0;
            }
            CalculateFluidInSpeed();
            CalculateFluidOutSpeed2();
            CalculatePTrub2();
            _pump2Decrease = true;
        }
        else if (!_isPump2On && _pump2.IsOn)
        {
            _oldPTrub2 = 0;
            _oldFluidOut2 = 0;
            CalculateFluidInSpeed();
            CalculateFluidOutSpeed2();
            CalculatePTrub2();
            _pump2Decrease = false;
            if (_pump1Decrease)
            {
                _oldPTrub1 = _pTrubValue1;
                _timer1Pressure = 0;
                _timer1PressureMax = _pTrubValue1 / 5;
            }
        }

        // With no transition, for example a speed or density change, only pumps that are not
        // ramping are recomputed, so an ongoing ramp is not overwritten.
        if (_pump1.IsOn == _isPump1On && _pump2.IsOn == _isPump2On)
        {
            if (!_pump1Decrease && !_pump2Decrease)
            {
                CalculateFluidInSpeed();
                CalculateFluidOutSpeed1();
                CalculateFluidOutSpeed2();
                CalculatePTrub1();
                CalculatePTrub2();
            }
            else if (_pump1Decrease)
            {
                CalculateFluidInSpeed();
                CalculateFluidOutSpeed2();
                CalculatePTrub2();
            }
            else if (_pump2Decrease)
            {
                CalculateFluidInSpeed();
                CalculateFluidOutSpeed1();
                CalculatePTrub1();
            }
            else
            {
                CalculateFluidInSpeed();
            }
        }

        // Cached only after the transition checks above, which depend on the previous state.
        _isPump1On = _pump1.IsOn;
        _isPump2On = _pump2.IsOn;
        ShowValues();
    }

    public void AxialLoadChanged(float axialLoad)
    {
        if(IsSupervisor)
        {
            return;
        }
        // Example: a load of 10 adds 50 to pipe pressure.
        _pressureOfAxialLoad = axialLoad * 5;
        ShowValues();
    }

    /// <summary>
    /// Counts every running pump, even before the manifold is full, so the inflow gauge is live
    /// during filling.
    /// </summary>
    private void CalculateFluidInSpeed()
    {
        if(IsSupervisor)
        {
            return;
        }
        _fluidInValue = 0;

        if (_pump1.IsOn)
        {
            _fluidInValue += _pump1.CurrentBushing.QBushing * _pump1.Speed;
        }
        if (_pump2.IsOn)
        {
            _fluidInValue += _pump2.CurrentBushing.QBushing * _pump2.Speed;
        }
    }

    private void CalculateFluidOutSpeed1()
    {
        if(IsSupervisor)
        {
            return;
        }
        _fluidOutValue1 = 0;
        // Outflow stays zero until the manifold is full.
        if (_pump1.IsOn && _isManifoldFull)
        {
            _fluidOutValue1 += _pump1.CurrentBushing.QBushing * _pump1.Speed;
        }
    }

    private void CalculateFluidOutSpeed2()
    {
        if(IsSupervisor)
        {
            return;
        }
        _fluidOutValue2 = 0;
        if (_pump2.IsOn && _isManifoldFull)
        {
            _fluidOutValue2 += _pump2.CurrentBushing.QBushing * _pump2.Speed;
        }
    }

    public void CalculateMaxOverPressure()
    {
        if(IsSupervisor)
        {
            return;
        }

        // Example: MaxDensity 1500, density 1100 and ConductorDepth 500 give 0.4 × 500 × 0.1 = 20.
        _maxOverPressure = ((_conditionsGNVP.MaxDensity / 1000) - (_fluidDensity / 1000)) * _conditionsGNVP.ConductorDepth * 0.1f;
    }

    private void CalculatePTrub1()
    {
        if(IsSupervisor)
        {
            return;
        }

        // Zeroed first, so an empty manifold or a stopped pump both read 0.
        _pTrubValue1 = 0;

        if(!_isManifoldFull)
        {
            return;
        }

        if(_pump1.IsOn)
        {
            // Pressure goes with the square of speed relative to 125: MaxPressure 20 at speed 100
            // and density 1100 gives 20 × 0.64 × 1.1 = 14.08.
            _pTrubValue1 += _pump1.CurrentBushing.MaxPressure * Mathf.Pow(_pump1.Speed / 125f, 2) * (_fluidDensity / 1000);
        }
    }

    private void CalculatePTrub2()
    {
        if(IsSupervisor)
        {
            return;
        }

        _pTrubValue2 = 0;

        if (!_isManifoldFull)
        {
            return;
        }

        if (_pump2.IsOn)
        {
            _pTrubValue2 += _pump2.CurrentBushing.MaxPressure * Mathf.Pow(_pump2.Speed / 125f, 2) * (_fluidDensity / 1000);
        }
    }

    private void ShowValues()
    {
        if(IsSupervisor)
        {
            return;
        }

        _fluidIn.OnValueChanged(_fluidInValue);

        var fluidOutDelta = 0f;
        // Extra outflow from the influx shows only while no preventer is closed.
        if(_isDirectSignDetected && !IsPreventerClosed)
        {
            fluidOutDelta = _conditionsGNVP.DeltaFluidSpeedDirect;
        }
        _fluidOut.OnValueChanged(_fluidOutValue1 + _fluidOutValue2 + fluidOutDelta);

        var pipePressureDelta = 0f;
        if(_isDirectSignDetected && !IsPreventerClosed)
        {
            pipePressureDelta = _conditionsGNVP.DeltaPressureDirect;
        }

        // After stabilization starts, both pressure gauges stop being written here. Pipe pressure
        // is floored at 0, and annulus pressure shows only the over-pressure.
        if(!_isStabilizationStart)
        {
            _pipePressure.CurrentValue = Mathf.Max(_pTrubValue1 + _pTrubValue2 + _pressureOfAxialLoad + pipePressureDelta + _overPressure, 0f);
            _ringSpacePressure.CurrentValue = _overPressure;
        }
    }

    /// <summary>
    /// Expected answers are parsed from the displayed text, so they match what the trainee reads.
    /// float.Parse uses the current culture and throws on text it cannot parse.
    /// </summary>
    private void SetNeededInputValues1()
    {
        _gasContentInput.SetNeededValue(float.Parse(_gasContent.ValueText));
        _mechanicalSpeedInput.SetNeededValue(float.Parse(_mechanicalSpeed.ValueText));
    }

    public void SetNeededValues2()
    {
        // Also records the time through _time.SetTimeValue. Unlike most members, this has no
        // supervisor check.
        _rashodInput.SetNeededValue(float.Parse(_fluidOut.ValueText));
        _time.SetTimeValue();
        _solutionDensityInput.SetNeededValue(_fluidDensity);
        _wellDepthInput.SetNeededValue(float.Parse(_wellDepth.ValueText));
    }

    private void SetNeededPritokInput()
    {
        // Called at the moment of shut-in, so the expected value is the level reached by then.
        _pritokInput.SetNeededValue(float.Parse(_fluidLevel.ValueText));
    }

    /// <summary>
    /// Public, with no supervisor check; it records the pipe and annulus pressures from their
    /// displayed text.
    /// </summary>
    public void SetNeededValues3()
    {
        _trubPressureInput.SetNeededValue(float.Parse(_pTrub.ValueText));
        _zatrubPressureInput.SetNeededValue(float.Parse(_annularPressure.ValueText));
    }
}
