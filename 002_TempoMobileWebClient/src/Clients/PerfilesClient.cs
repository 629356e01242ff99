using System.Text;
using System.Threading.Tasks;
using TempoMobile.WebClient.PCL.Clients;
using TempoMobile.WebClient.PCL.Exceptions;
using TempoMobile.WebClient.PCL.Features;
using TempoMobile.WebClient.PCL.Features.Config;
using TempoMobile.WebClient.PCL.Features.Extensions;
using TempoMobile.WebClient.PCL.Models;
using TempoMobile.WebClient.PCL.Models.Features;

namespace TempoMobile.WebClient.Clients
{
	internal class PerfilesClient : BaseClient, IPerfilesClient
	{
		public PerfilesClient()
		{
		}

		public async Task<Usuario> GetPerfil(int pUsuarioID)
		{
			var urlConfig = ProfilesFeatures.GetUsuario.GetConfiguration().WithUrlParameters(pUsuarioID);

			Usuario model = await GetAsync<Usuario>(urlConfig);

			return model;
		}

		public async Task PutPerfil(Usuario pPerfil)
		{
			FeatureConfiguration urlConfig = ProfilesFeatures.PutUsuario.GetConfiguration().WithUrlParameters(pPerfil.UsuarioId);

			await PutAsync<Usuario>(urlConfig, pPerfil);
		}

		public async Task<byte[]> GetImagen(int pUsuarioID)
		{
			var urlConfig = ProfilesFeatures.GetImagen.GetConfiguration().WithUrlParameters(pUsuarioID);

			byte[] response = await GetByteArrayAsync(urlConfig, false);

			return response;
		}

		public async Task<byte[]> CustomLink()
		{
			var urlConfig = ProfilesFeatures.CustomLink.GetConfiguration().WithUrlParameters(0);

			byte[] response = await GetByteArrayAsync(urlConfig, true);

			var stringResponse = Encoding.UTF8.GetString(response);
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
			var urlConfig = ProfilesFeatures.PostImagen.GetConfiguration().WithUrlParameters(pUsuarioID);

			await this.PostUploadBinary(urlConfig, pImagen);
		}

		public async Task DeleteImagen(int pUsuarioID)
		{
			FeatureConfiguration urlConfig = ProfilesFeatures.DeleteImagen.GetConfiguration().WithUrlParameters(pUsuarioID);

			await DeleteAsync(urlConfig);
		}
	}
}
