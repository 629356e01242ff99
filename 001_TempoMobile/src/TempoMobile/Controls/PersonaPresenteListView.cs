/*
 * Two values, Pendiente and Confirmado, making up PersonaPresenteListViewType.
 */
namespace TempoMobile.Controls
{
    public enum PersonaPresenteListViewType
    {
        Pendiente,
        Confirmado
    }
}
