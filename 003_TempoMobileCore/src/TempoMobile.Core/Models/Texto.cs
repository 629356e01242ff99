/*
 * SQLite-stored localized text: Id is the text key and Cultura its language, while the
 * auto-increment IdInterno is the row key, so the same key can have one row per culture.
 */
using SQLite;
using FenveRix.Entities;

namespace TempoMobile.Core.Models
{
    public class Texto : Entity
    {
        [PrimaryKey, AutoIncrement]
        public int IdInterno { get; set; }
        public string Id { get; set; }
        public string Valor { get; set; }
        public string Cultura { get; set; }
    }
}
