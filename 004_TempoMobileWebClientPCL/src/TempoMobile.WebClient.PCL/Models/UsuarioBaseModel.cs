namespace TempoMobile.WebClient.PCL.Models
{
    public interface IUsuarioBaseModel
    {
    }

    public class UsuarioBaseModel : IUsuarioBaseModel
    {
        public int IdInterno { get; set; }
        public int UsuarioId { get; set; }
    }
}
