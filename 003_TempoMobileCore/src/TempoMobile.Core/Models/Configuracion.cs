/*
 * SQLite-stored setting keyed by an integer Id, holding a string value.
 */
using FenveRix.Entities;
using SQLite;

namespace TempoMobile.Core.Models
{
    public class Configuracion : Entity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Valor { get; set; }
    }
}
