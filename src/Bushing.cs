/// <summary>
/// Fixed set of pump bushing data: an integer diameter, a float QBushing value and an integer
/// maximum pressure, all set only by the constructor.
/// </summary>
public class Bushing
{
    private int _diameter;
    private float _qBushing;
    private int _maxPressure;
    public int Diameter => _diameter;
    public float QBushing => _qBushing;
    public int MaxPressure => _maxPressure;

    public Bushing(int diameter, float qBushing, int maxPressure)
    {
            _diameter=diameter;
            _qBushing=qBushing;
            _maxPressure=maxPressure;
    }
}
