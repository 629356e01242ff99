/*
 * Forwards team and "bloc" queries to two separate web clients. List calls take a state code, a
 * text filter and paging criteria. Person detail and person photo bytes come from the team client.
 */
using System.Threading.Tasks;
using TempoMobile.Core.Services.Interfaces;
using TempoMobile.WebClient.PCL;
using TempoMobile.WebClient.PCL.Models;

namespace TempoMobile.Core.Services
{
  public class EquipoBlocService : IEquipoBlocService
  {
    private IWebApiClient _webApiClient;

    public EquipoBlocService(IWebApiClient webApiClient)
    {
      _webApiClient = webApiClient;
    }
    /// <summary>
    /// estado is passed as a raw int with no translation in this method.
    /// </summary>
    public async Task<ListaPersonasResponse> GetEquipo(int usuarioID, int estado, string textFilter, PagedCriteria criteria)
    {
      return await _webApiClient.EquipoClient.GetEquipo(usuarioID, estado, textFilter, criteria);
    }

    public async Task<PersonaDetalle> GetPersona(int usuarioID, int idPersona)
    {
      return await _webApiClient.EquipoClient.GetPersona(usuarioID, idPersona);
    }

    public async Task<ListaPersonasResponse> GetBloc(int usuarioID, int estado, string textFilter, PagedCriteria criteria)
    {
      return await _webApiClient.BlocClient.GetBloc(usuarioID, estado, textFilter, criteria);
    }
    public async Task<byte[]> GetImagenPersona(int usuarioId, int usuarioIdPersona)
    {
      return await _webApiClient.EquipoClient.GetImagen(usuarioId, usuarioIdPersona);
    }
  }
}
