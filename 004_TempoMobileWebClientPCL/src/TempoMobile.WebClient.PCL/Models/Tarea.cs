/*
 * Represents a task that equals any other Tarea with the same Id, whatever its Nombre or user
 * fields hold.
 */
namespace TempoMobile.WebClient.PCL.Models
{
    public class Tarea : UsuarioBaseModel
    {
        public int Id { get; set; }

        public string Nombre { get; set; }

        public override bool Equals(object obj)
        {
            var item = obj as Tarea;

            if (item == null)
            {
                return false;
            }

            return this.Id == item.Id;
        }
    }
}
