/*
 * SQLite-stored passage direction, keyed by an integer Id and carrying a display name.
 */
using TempoMobile.WebClient.PCL;
using FenveRix.Entities;
using SQLite;

namespace TempoMobile.Core.Models
{
    public class SentidoDePaso : Entity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Nombre { get; set; }
    }
}
