/*
 * Passes document requests for a user through to the documents web client and returns the raw
 * bytes, either the full document or its thumbnail, identified by a Guid. It has no state beyond
 * the injected client.
 */
using System;
using TempoMobile.Core.Services.Interfaces;
using TempoMobile.WebClient.PCL;
using System.Threading.Tasks;
using TempoMobile.WebClient.PCL.Models;

namespace TempoMobile.Core.Services
{
  public class DocumentosService : IDocumentosService
  {
    private readonly IWebApiClient _webApiClient;

    public DocumentosService(IWebApiClient webApiClient)
    {
      _webApiClient = webApiClient;
    }

    public async System.Threading.Tasks.Task<byte[]> GetDocumentoAsync(int usuarioId, Guid documentoId)
    {
      return await _webApiClient.DocumentosClient.GetDocumentoAsync(usuarioId, documentoId);
    }
    public async System.Threading.Tasks.Task<byte[]> GetDocumentoThumbnailAsync(int usuarioId, Guid documentoId)
    {
      return await _webApiClient.DocumentosClient.GetDocumentoThumbnailAsync(usuarioId, documentoId);
    }
  }
}
