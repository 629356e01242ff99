/*
 * Calls the ProfilesFeatures endpoints to read and update a Usuario, to read, upload and delete a
 * user's image, and to fetch CustomLink bytes. Each method fills the URL with a user id and
 * delegates to a BaseClient request method.
 */
using System.Text;
using System.Threading.Tasks;
using TempoMobile.WebClient.PCL.Clients;
using TempoMobile.WebClient.PCL.Exceptions;
using TempoMobile.WebClient.PCL.Features;
using TempoMobile.WebClient.PCL.Features.Config;
using TempoMobile.WebClient.PCL.Features.Extensions;
using TempoMobile.WebClient.PCL.Models;

namespace TempoMobile.WebClient.Clients
{
	internal class PerfilesClient : BaseClient, IPerfilesClient
	{
		public PerfilesClient()
		{
		}

		public async Task<Usuario> GetPerfil(int pUsuarioID)
		{
			var urlConfig = ProfilesFeatures.PERFILES_GET.GetConfiguration().WithUrlParameters(pUsuarioID);

			Usuario model = await GetAsync<Usuario>(urlConfig);

			return model;
		}

		public async Task PutPerfil(Usuario pPerfil)
		{
			// The URL id comes from the profile itself, so pPerfil must not be null.
			FeatureConfiguration urlConfig = ProfilesFeatures.PERFILES_PUT.GetConfiguration().WithUrlParameters(pPerfil.UsuarioId);

			await PutAsync<Usuario>(urlConfig, pPerfil);
		}

		public async Task<byte[]> GetImagen(int pUsuarioID)
		{
			var urlConfig = ProfilesFeatures.PERFILES_GET_IMAGE.GetConfiguration().WithUrlParameters(pUsuarioID);

			byte[] response = await GetByteArrayAsync(urlConfig, false);

			return response;
		}

		public async Task<byte[]> CustomLink()
		{
			// The URL slot gets 0 rather than a user id, and the bytes are read with the flag
			// true, where GetImagen passes false.
			var urlConfig = ProfilesFeatures.PERFILES_GET_CUSTOMLINK.GetConfiguration().WithUrlParameters(0);

			byte[] response = await GetByteArrayAsync(urlConfig, true);

			var stringResponse = Encoding.UTF8.GetString(response);
			// A body whose UTF-8 text starts with ap_error_ becomes a BadRequest
			// WebApiClientException carrying that text. Any other body is returned as raw bytes,
			// not as the decoded string.
			if (stringResponse.StartsWith("ap_error_"))
			{
				throw new WebApiClientException(System.Net.HttpStatusCode.BadRequest, new ApiError
				{
					message = stringResponse,
				});
			}

			return response;
		}

		public async Task PostImagen(int pUsuarioID, byte[] pImagen)
		{
			var urlConfig = ProfilesFeatures.PERFILES_POST_IMAGE.GetConfiguration().WithUrlParameters(pUsuarioID);

			await this.PostUploadBinary(urlConfig, pImagen);
		}

		public async Task DeleteImagen(int pUsuarioID)
		{
			FeatureConfiguration urlConfig = ProfilesFeatures.PERFILES_DELETE_IMAGE.GetConfiguration().WithUrlParameters(pUsuarioID);

			await DeleteAsync(urlConfig);
		}
	}
}
