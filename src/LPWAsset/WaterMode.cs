/*
 * Water rendering modes with implicit values: Simple is 0, Reflective is 1 and Refractive is 2.
 */
namespace LPWAsset
{
    [System.Flags]
    public enum WaterMode
    {
        Simple,
        Reflective,
        Refractive
    }
}
