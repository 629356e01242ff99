/*
 * Downloads a document or its thumbnail as raw bytes, addressing each by user ID and document Guid
 * through the base client's byte-array helper.
 */
using System;
using System.Threading.Tasks;
using TempoMobile.WebClient.PCL.Clients;
using TempoMobile.WebClient.PCL.Features;
using TempoMobile.WebClient.PCL.Features.Extensions;
using TempoMobile.WebClient.PCL.Models;

namespace TempoMobile.WebClient.Clients
{
    internal class DocumentosClient : BaseClient, IDocumentosClient
    {
        /// <summary>
        /// Differs from the thumbnail method below only in the feature key, and passes the user ID
        /// before the document ID.
        /// </summary>
        public async Task<byte[]> GetDocumentoAsync(int usuarioId, Guid documentoId)
           => await GetByteArrayAsync(GeneralFeatures.DOCUMENTOS.GetConfiguration().WithUrlParameters(usuarioId, documentoId), false);

        public async Task<byte[]> GetDocumentoThumbnailAsync(int usuarioId, Guid documentoId)
            => await GetByteArrayAsync(GeneralFeatures.DOCUMENTOS_THUMBNAIL.GetConfiguration().WithUrlParameters(usuarioId, documentoId), false);
    }
}
