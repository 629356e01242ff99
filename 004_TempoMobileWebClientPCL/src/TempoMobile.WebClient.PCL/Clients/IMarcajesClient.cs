/*
 * Contract for punch records: the server's date and time, adding a punch, and listing by range, by
 * day of history or paged by date. It also covers fetching and updating one punch, posting a
 * confirmation and removing a person's last punch.
 */
using System;
using System.Threading.Tasks;
using TempoMobile.WebClient.PCL.Models;
using System.Collections.Generic;

namespace TempoMobile.WebClient.PCL.Clients
{
	public interface IMarcajesClient
	{
		Task<DateTime> GetFechaHoraServidorAsync(int usuarioID);
		Task AddMarcajeAsync(Marcaje marcaje);
		Task<MarcajesResponse> GetListaMarcajes(int usuarioID, DateTime fechaInicio, DateTime fechaFin);
        Task<List<Marcaje>> GetMarcajesDiaHistorico(int usuarioID, DateTime fechaInicio, DateTime fechaFin);
        Task<List<Marcaje>> GetListaMarcajesPaginado(int usuarioID, DateTime fecha);
		/// <summary>
		/// A punch is looked up by either of two nullable ids; GetMarcaje below also takes a date,
		/// which this variant lacks.
		/// </summary>
		Task<Marcaje> GetMarcaje_old(int usuarioId, int? idEtempo, int? idMillenium);
		Task<Marcaje> GetMarcaje(int usuarioId, int? idEtempo, int? idMillenium, DateTime fecha);
		Task PutMarcaje(Marcaje marcaje);
		Task PostMarcajeConfirmacion(int usuarioID, MarcajeConfirmacion marcajeConfirmacion);
		Task DeleteUltimoMarcajePersona(int usuarioID, int personaId, int tipoPersona);
	}


}
