/*
 * Contract returning a document's raw bytes, or its thumbnail's bytes, by the document's Guid for
 * a user.
 */
using System;
using System.Threading.Tasks;
using TempoMobile.WebClient.PCL.Models;
using TempoMobile.WebClient.PCL.Enumerations;

namespace TempoMobile.WebClient.PCL.Clients
{
    public interface IDocumentosClient
    {
		Task<byte[]> GetDocumentoAsync(int usuarioId, Guid documentoId);

        Task<byte[]> GetDocumentoThumbnailAsync(int usuarioId, Guid documentoId);
    }
}
