/*
 * Contract for a document: internal code, name, raw bytes, content type and Guid identifier.
 */
using System;

namespace TempoMobile.WebClient.PCL.Enumerations
{
	public interface IDocumento
	{
		int CodigoInterno { get; set; }
		string NombreDocumento { get; set; }
		byte[] Datos { get; set; }
		string ContentType { get; set; }
		Guid Identificador { get; set; }

    }
}
