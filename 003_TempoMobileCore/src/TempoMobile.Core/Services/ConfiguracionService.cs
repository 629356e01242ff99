/*
 * Stores app settings as JSON strings in a key/value repository, one record per key. Every
 * property getter reads through GetKey and every setter writes through SetKey, so nothing is
 * cached and each access hits the repository. Host, Port and IsForms are derived from the stored
 * server URL each time they are read. Timeout keeps 60000 as a floor default for missing and
 * non-positive values.
 */
using Newtonsoft.Json;
using System;
using TempoMobile.Core.Helpers;
using TempoMobile.Core.Models;
using TempoMobile.Core.Repositories.Interfaces;
using TempoMobile.Core.Services.Interfaces;

namespace TempoMobile.Core.Services
{
  public class ConfiguracionService : IConfiguracionService
  {
    /// <summary>
    /// Public so that other code can use the same default. It is applied both when reading an unset
    /// timeout and when writing a non-positive one.
    /// </summary>
    public const int TIMEOUT_MINIMO = 60_000;
    private const string SERVER_KEY = "SERVER";
    private const string SHARED_DEVICE_KEY = "SHARED_DEVICE";
    private const string SEND_LOGS_ENABLED ="SEND_LOGS_ENABLED";
    private const string SAVE_CRETENDIALS_KEY= "SAVE_CREDENTIALS";
    private const string AUTHENTICATION_TIMEOUT_KEY = "AUTHENTICATION_TIMEOUT";
        
    private IConfiguracionAppRepository _configurationAppRepository;    

    public string Servidor {
      get
      {
        // Returns null when no server has been saved, because default(string) is null.
        return GetKey<string>(SERVER_KEY);
      }
      set
      {
        SetKey<string>(SERVER_KEY, value);
      }
    }

    public string Host
    {
      get
      {
        if (!String.IsNullOrEmpty(Servidor))
        {
          // Parsing runs on every read, and a non-empty value that is not an absolute URI makes
          // the Uri constructor throw.
          Uri uri = new Uri(Servidor);
          return uri.Host;
        }
        return string.Empty;
      }
    }

    public int Port
    {
      get
      {
        if (!String.IsNullOrEmpty(Servidor))
        {
          Uri uri = new Uri(Servidor);
          return uri.Port;
        }
        return 80;
      }
    }

    public bool IsForms { get { return ValidatorsHelpers.IsUrlForms(this.Servidor); } }

    public bool DispositivoCompartido
    {
      get
      {
        return GetKey<bool>(SHARED_DEVICE_KEY);
      }
      set
      {
        SetKey<bool>(SHARED_DEVICE_KEY, value);
      }
    }
    public bool EnvioLogsHabilitado
    {
      get
      {
        return GetKey<bool>(SEND_LOGS_ENABLED);
      }
      set
      {
        SetKey<bool>(SEND_LOGS_ENABLED, value);        
      }
    }


    public int Timeout
    {
      get
      {
        //Se reestablece el valor mínimo por defecto si no hay valor guardado
        int value = GetKey<int>(AUTHENTICATION_TIMEOUT_KEY);
        // A missing key deserializes to default(int), which is 0. That 0 is read as "unset" and
        // replaced by 60000.
        if (value == 0)
          value = ConfiguracionService.TIMEOUT_MINIMO;
        return value;
      }
      set
      {
        // Se usa el valor mínimo por defecto si el valor ingresado no es positivo.
        int newValue = value > 0 ? value : TIMEOUT_MINIMO;
        SetKey<int>(AUTHENTICATION_TIMEOUT_KEY, newValue);
      }
    }


    public bool GuardarCredenciales
    {
      get
      {
        return GetKey<bool>(SAVE_CRETENDIALS_KEY);
      }
      set
      {
        SetKey<bool>(SAVE_CRETENDIALS_KEY, value);
      }
    }

    public ConfiguracionService(IConfiguracionAppRepository configuratioAppRepository)
    {
      _configurationAppRepository = configuratioAppRepository;

    }

    /// <summary>
    /// Performs an upsert: it inserts a new record when the key is absent and otherwise overwrites
    /// Valor on the found record.
    /// </summary>
    private void SetKey<T>(string key, T value) 
    { 
      ConfiguracionApp configuracionApp = _configurationAppRepository.Find(key);

      string jsonValue = JsonConvert.SerializeObject(value);

      if (configuracionApp == null)
      {
        _configurationAppRepository.Insert(new ConfiguracionApp() { Clave = key, Valor = jsonValue });

      }
      else
      {
        configuracionApp.Valor = jsonValue;
        _configurationAppRepository.Update(configuracionApp);
      }
    }


    /// <summary>
    /// A missing record or an empty Valor yields default(T): false for bool, 0 for int and null for
    /// string.
    /// </summary>
    private T GetKey<T>(string key)
    {
      T value = default(T);
      ConfiguracionApp configuracionApp = _configurationAppRepository.Find(key);

      if (configuracionApp != null && !String.IsNullOrEmpty(configuracionApp.Valor))
      {
        value = JsonConvert.DeserializeObject<T>(configuracionApp.Valor);
      }
      return value;

    }


  }
}
