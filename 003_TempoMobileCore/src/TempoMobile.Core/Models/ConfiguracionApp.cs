/*
 * Key-value setting row stored through SQLite, with Clave as primary key.
 */
using FenveRix.Entities;
using SQLite;

namespace TempoMobile.Core.Models
{
    public class ConfiguracionApp : Entity
    {
        [PrimaryKey]
        public string Clave { get; set; }

        public string Valor { get; set; }
    }

}
