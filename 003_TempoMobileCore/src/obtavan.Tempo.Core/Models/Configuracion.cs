using FenveRix.Entities;
using SQLite;
using TempoMobile.Core.Tools;

namespace TempoMobile.Core.Models
{
    public class Configuracion : Entity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Valor { get; set; }
    }
}
