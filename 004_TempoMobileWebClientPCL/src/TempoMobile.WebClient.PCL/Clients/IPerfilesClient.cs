/*
 * Contract for the user's own profile: read and update the Usuario, and read, upload or delete its
 * image as raw bytes; CustomLink also returns bytes.
 */
using System.Threading.Tasks;
using TempoMobile.WebClient.PCL.Models;
using TempoMobile.WebClient.PCL.Enumerations;

namespace TempoMobile.WebClient.PCL.Clients
{
	public interface IPerfilesClient
	{
		Task<Usuario> GetPerfil(int pUsuarioID);
		Task PutPerfil(Usuario pPerfil);
		Task<byte[]> GetImagen(int pUsuarioID);
		Task<byte[]> CustomLink();
		Task PostImagen(int pUsuarioID, byte[] pImagen);
        Task DeleteImagen(int usuarioID);
	}
}
