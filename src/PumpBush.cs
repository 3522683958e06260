/// <summary>
/// Named integer constants whose values equal the numbers in their names.
/// </summary>
public enum PumpBush
{
    _140 = 140,
    _150 = 150,
    _160 = 160,
    _170 = 170, 
    _180 = 180
}
