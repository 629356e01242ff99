/*
 * Exposes connection and device settings: a settable server with read-only host and port, flags
 * for a shared device, log sending and credential saving, a timeout and a read-only IsForms.
 */
namespace TempoMobile.Core.Services.Interfaces
{
    public interface IConfiguracionService
    {
        string Servidor { get; set; }
        string Host { get; }
        int Port { get; }
        bool DispositivoCompartido { get; set; }
        bool EnvioLogsHabilitado { get; set; }
        bool GuardarCredenciales { get; set; }
        int Timeout { get; set; }
        bool IsForms { get; }
    }
}
