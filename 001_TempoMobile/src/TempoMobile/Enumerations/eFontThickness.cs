/*
 * eFontThickness values UltraLight, Light and Normal, declared in that order.
 */
namespace TempoMobile.Enumerations
{
    public enum eFontThickness
    {
        UltraLight,
        Light,
        Normal
    }
}
