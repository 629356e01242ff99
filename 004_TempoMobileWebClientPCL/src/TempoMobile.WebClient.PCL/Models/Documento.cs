/*
 * Describes an attached document: an internal code, a name, the raw bytes in Datos, a content type
 * and a Guid identifier.
 */
using System;

namespace TempoMobile.WebClient.PCL.Models
{
    public class Documento
    {
        public int CodigoInterno { get; set; }
        public string NombreDocumento { get; set; }
        public byte[] Datos { get; set; }
        public string ContentType { get; set; }
        public Guid Identificador { get; set; }
    }
}
