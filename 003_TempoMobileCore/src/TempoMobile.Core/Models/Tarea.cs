/*
 * Per-user task with an Id and a name. Equals matches any Tarea, including subclass instances,
 * with the same Id, and returns false for null or other types.
 */
using TempoMobile.WebClient.PCL;

namespace TempoMobile.Core.Models
{
    public class Tarea : UsuarioBaseModel
    {
        public int Id { get; set; }
        public string Nombre { get; set; }

        public override bool Equals(object obj)
        {
            Tarea otherObj = obj as Tarea;

            if (((object)otherObj) == null)
            {
                return false;
            }

            return this.Id == otherObj.Id;
        }
    }
}
