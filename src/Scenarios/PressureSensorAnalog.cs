/*
 * Analog pressure gauge. Setting CurrentValue keeps the value and passes it on through _event, so
 * the scene shows it on a dial and on a menu value.
 */
using UnityEngine;

namespace Scenarios
{
    public class PressureSensorAnalog : MonoBehaviour
    {
        [SerializeField] private FloatEvent _event;

        private float _currentValue;

        public float CurrentValue
        {
            get { return _currentValue; }
            set
            {
                _currentValue = value;
                _event?.Invoke(_currentValue);
            }
        }
    }
}
