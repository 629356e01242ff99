/*
 * Represents a language by culture and name; two Idioma instances are equal when their Cultura
 * strings match.
 */
using System;

namespace TempoMobile.WebClient.PCL.Models
{
    public class Idioma
    {
        public string Cultura { get; set; }

        public string Nombre { get; set; }

        public override bool Equals(object obj)
        {
            var item = obj as Idioma;

            if (item == null)
            {
                return false;
            }

            // The comparison is ordinal and case-sensitive, and it throws when this instance's
            // Cultura is null.
            return this.Cultura.Equals(item.Cultura);
        }
    }
}
