/*
 * Contract to fetch the server's configuration entries as a sequence.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using TempoMobile.WebClient.PCL.Models;

namespace TempoMobile.WebClient.PCL.Clients
{
	public interface IConfigClient
	{
		Task<IEnumerable<Configuracion>> GetConfiguracionAsync();

	}
}
