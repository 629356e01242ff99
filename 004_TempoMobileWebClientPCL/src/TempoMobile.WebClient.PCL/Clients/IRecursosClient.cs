/*
 * Contract fetching a user's Recursos for a given date.
 */
using System;
using System.Threading.Tasks;
using TempoMobile.WebClient.PCL.Models;

namespace TempoMobile.WebClient.PCL.Clients
{
	public interface IRecursosClient
	{
		Task<Recursos> GetRecursosAsync(int pUsuarioID, DateTime pFecha);
	}
}
