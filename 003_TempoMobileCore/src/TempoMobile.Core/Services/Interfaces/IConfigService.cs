/*
 * Declares one asynchronous call that returns configuration entries wrapped in a WebClientResult,
 * paired with a boolean in a KeyValuePair.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TempoMobile.WebClient.PCL.Models;
using TempoMobile.Core.WebApiHelpers;

namespace TempoMobile.Core.Services.Interfaces
{
    public interface IConfigService
    {
        Task<KeyValuePair<bool, WebClientResult<IEnumerable<Configuracion>>>> GetConfiguracionAsync();
    }
}
