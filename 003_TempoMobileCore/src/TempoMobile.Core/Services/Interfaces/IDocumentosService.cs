/*
 * Fetches a document, or its thumbnail, as raw bytes by its Guid, asynchronously and on behalf of
 * a user id.
 */
using System;
using System.Threading.Tasks;

namespace TempoMobile.Core.Services.Interfaces
{
    public interface IDocumentosService
    {
        Task<byte[]> GetDocumentoAsync(int usuarioId, Guid documentoId);
        Task<byte[]> GetDocumentoThumbnailAsync(int usuarioId, Guid documentoId);
    }
}
