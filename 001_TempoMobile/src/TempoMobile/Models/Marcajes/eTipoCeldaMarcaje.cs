/*
 * eTipoCeldaMarcaje values Normal and Hueco; Normal is the zero default.
 */
namespace TempoMobile.Models.Marcajes
{
    public enum eTipoCeldaMarcaje
    {
        Normal,
        Hueco
    }
}
