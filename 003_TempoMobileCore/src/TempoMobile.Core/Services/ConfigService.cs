/*
 * Downloads the server-side configuration list and copies its login-related entries into local
 * settings. The call goes through _webClientCaller. Only on success is the result mapped with
 * AutoMapper to the core Configuracion model and handed to SettingsHelpers, which reports whether
 * the login mode changed. The caller gets both that flag and the raw web result, so it can check
 * success and react to a login-mode change.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TempoMobile.Core.Helpers;
using TempoMobile.Core.Models;
using TempoMobile.Core.Services.Interfaces;
using TempoMobile.Core.WebApiHelpers;
using TempoMobile.WebClient.PCL;
using WebClientModels = TempoMobile.WebClient.PCL.Models;
using WebClientEnums = TempoMobile.WebClient.PCL.Enumerations;

namespace TempoMobile.Core.Services
{
  public class ConfigService : IConfigService
  {
    private IWebApiClient _webApiClient;
    private IWebClientCaller _webClientCaller;

    public ConfigService(IWebApiClient webApiClient, IWebClientCaller webClientCaller)
    {
      _webApiClient = webApiClient;
      _webClientCaller = webClientCaller;
    }


    /// <summary>
    /// Obtiene la lista de configuraciones de servidor para Tempo Mobile
    /// </summary>
    /// <returns>par&lt;bool, WebClientResult&gt; bool si ha cambiado el modo de login y WebclientResult</returns>
    public async Task<KeyValuePair<bool, WebClientResult<IEnumerable<WebClientModels.Configuracion>>>> GetConfiguracionAsync()
    {
      // Stays false when the call fails, so a failed request never signals a login-mode change.
      bool changedLoginMode = false;

      var webClientResult = await _webClientCaller.ExecuteAction(() => { return _webApiClient.ConfigClient.GetConfiguracionAsync(); });
      if (webClientResult.Success)
      {
        // Mapping requires an AutoMapper configuration from the web model to Models.Configuracion
        // to be registered before this runs.
        IEnumerable<Models.Configuracion> confs = AutoMapper.Mapper.Map<IEnumerable<Models.Configuracion>>(webClientResult.Result);

        changedLoginMode = SettingsHelpers.VolcadoDeConfiguracionDeLoginASettings(confs.ToList());
      }
      
      // The unmapped web result is returned in both the success and failure cases.
      return new KeyValuePair<bool, WebClientResult<IEnumerable<WebClientModels.Configuracion>>>(changedLoginMode, webClientResult);
    }
  }
}
