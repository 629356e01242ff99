/*
 * Ways to combine permissions; And is 0, matching PermisoAttribute's default.
 */
namespace TempoMobile.Core.Enumerations
{
    public enum eLogicalOperation
    {
        And,
        Or
    }
}
