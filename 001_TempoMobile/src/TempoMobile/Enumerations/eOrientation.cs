/*
 * Two values, Vertical and Horizontal; Vertical is the zero default.
 */
namespace TempoMobile.Enumerations
{
    public enum eOrientation
    {
        Vertical,
        Horizontal
    }
}
