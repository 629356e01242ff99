/*
 * Three screen size categories: Small, Normal and Large.
 */
namespace TempoMobile.Views
{
    public enum eScreenSize
    {
        Small,
        Normal,
        Large
    }
}
