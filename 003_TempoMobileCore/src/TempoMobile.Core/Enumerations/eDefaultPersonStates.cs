/*
 * Default presence states, each tagged with a Description key string.
 */
using TempoMobile.WebClient.PCL.Attributes;

namespace TempoMobile.Core.Enumerations
{
    /// <summary>
    /// The members carry no explicit values, so they run 0 to 6 in order. Inserting a member shifts
    /// the values of every member after it.
    /// </summary>
    public enum eDefaultPersonStates
    {
        [Description("ap_DISPONIBLE")]
        Disponible,
        [Description("ap_NO_DISPONIBLE")]
        NoDisponible,
        [Description("ap_AUSENTE")]
        Ausente,
        [Description("ap_REUNIDO")]
        Reunido,
        [Description("ap_TELETRABAJO")]
        Teletrabajo,
        [Description("ap_VACACIONES")]
        Vacaciones,
        [Description("ap_VIAJE")]
        Viaje
    }
}
