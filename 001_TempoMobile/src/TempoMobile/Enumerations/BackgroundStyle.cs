/*
 * Three BackgroundStyle choices: Fill, CircleFill and Circle, with Fill as the default.
 */
namespace TempoMobile.Enumerations
{
    public enum BackgroundStyle
    {
        Fill,
        CircleFill,
        Circle
    }
}
