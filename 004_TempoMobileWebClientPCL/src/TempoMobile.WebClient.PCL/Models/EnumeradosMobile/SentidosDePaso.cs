/*
 * Names four passing directions numbered 1 to 4, so the default value 0 matches none of them.
 */
namespace TempoMobile.WebClient.PCL.Models
{
    public enum SentidosDePaso
    {
        Automatico = 1,
        Entrada = 2,
        Salida = 3,
        Comedor = 4
    }
}
