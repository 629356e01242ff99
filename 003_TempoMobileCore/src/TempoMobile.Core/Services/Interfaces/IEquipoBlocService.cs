/*
 * Declares asynchronous lookups of people for a user. GetEquipo and GetBloc return lists filtered
 * by a status integer and text and paged by PagedCriteria. The others return one person's detail
 * and a person's image as raw bytes.
 */
using System.Threading.Tasks;
using TempoMobile.WebClient.PCL.Models;

namespace TempoMobile.Core.Services.Interfaces
{
    public interface IEquipoBlocService
    {
        Task<ListaPersonasResponse> GetEquipo(int usuarioID, int estado, string textFilter, PagedCriteria criteria);
        Task<PersonaDetalle> GetPersona(int usuarioID, int idPersona);
        Task<ListaPersonasResponse> GetBloc(int usuarioID, int estado, string textFilter, PagedCriteria criteria);
        Task<byte[]> GetImagenPersona(int usuarioId, int usuarioIdPersona);
    }
}
