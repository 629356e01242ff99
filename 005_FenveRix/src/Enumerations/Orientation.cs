/*
 * Screen orientations a page can be in: portrait or landscape.
 */
namespace FenveRix.Enumerations
{
    public enum Orientation
    {
        Portrait,
        Landscape
    }
}
