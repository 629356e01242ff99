/*
 * Per-user permission entry pairing an integer Id with an integer value.
 */
namespace TempoMobile.Core.Models
{
    public class Permiso : UsuarioBaseModel
    {
        public int Id { get; set; }
        public int Valor { get; set; }
    }
}
