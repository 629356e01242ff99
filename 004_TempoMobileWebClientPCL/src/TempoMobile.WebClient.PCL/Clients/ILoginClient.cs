/*
 * Contract to sign in with credentials, yielding the Usuario, and to sign out.
 */
using System.Threading.Tasks;
using TempoMobile.WebClient.PCL.Enumerations;
using TempoMobile.WebClient.PCL.Models;

namespace TempoMobile.WebClient.PCL.Clients
{
	public interface ILoginClient
	{
		Task<Usuario> LoginAsync(string pUsername, string pPassword);
		Task LogoutAsync();
	}
}
