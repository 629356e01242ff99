/*
 * SQLite-stored language keyed by culture name. Two instances are equal when their Cultura strings
 * match exactly, which is a case-sensitive comparison; a null or non-Idioma argument gives false.
 */
using FenveRix.Entities;
using SQLite;
using System;

namespace TempoMobile.Core.Models
{
    public class Idioma : Entity
    {
        [PrimaryKey]
        public string Cultura { get; set; }
        public string Nombre { get; set; }

        public override bool Equals(object obj)
        {
            Idioma otherObj = obj as Idioma;

            if (((object)otherObj) == null)
            {
                return false;
            }

            return this.Cultura.Equals(otherObj.Cultura);
        }
    }
}
