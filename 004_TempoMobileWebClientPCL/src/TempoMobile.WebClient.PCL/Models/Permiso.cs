/*
 * Holds a permission Id with an integer Valor, plus the user ids it inherits from
 * UsuarioBaseModel.
 */
namespace TempoMobile.WebClient.PCL.Models
{
    public class Permiso : UsuarioBaseModel
    {
        public int Id { get; set; }

        public int Valor { get; set; }
    }
}
