/*
 * Authentication modes with fixed values 0, 4 and 9; reordering keeps them.
 */
namespace TempoMobile.Core.Enumerations
{
    public enum ModoAutenticacion
    {
        Forms = 0,
        LDAP = 4,
        OpenID = 9
    }
}
