/*
 * Implements the same settings contract as the repository-backed service, but over the
 * Plugin.Settings key/value store. The store is held in a static lazy field, so every instance
 * shares one ISettings. Each property reads or writes it directly with a typed default. Writing
 * EnvioLogsHabilitado also starts or stops InsightsAnalytics through a lazily built command. Host,
 * Port and IsForms are derived from Servidor on each read, as in the repository version.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using System;
using System.Threading;
using System.Threading.Tasks;
using TempoMobile.Core.Helpers;
using TempoMobile.Core.Services.Interfaces;
using Xamarin.Forms;

namespace TempoMobile.Core.Services
{
  public class ConfigurationServiceSettings : IConfiguracionService
  {
    /// <summary>
    /// These defaults apply only when a key has never been written.
    /// </summary>
    private readonly bool BoolDefault = false;
    private readonly string StringDefault = string.Empty;
    private readonly int TimeoutDefault = 60_000;
    private const string SHARED_DEVICE_KEY = "SHARED_DEVICE";
    private const string SEND_LOGS_ENABLED_KEY = "SEND_LOGS_ENABLED";
    private const string SAVE_CRETENDIALS_KEY = "SAVE_CRETENDIALS";
    private const string SERVER_KEY = "SERVER";
    private const string AUTHENTICATION_TIMEOUT_KEY = "AUTHENTICATION_TIMEOUT";
    private Command _logHabilitadoCommand;
    public Command LogHabilitadoCommand
    {
      get
      {
        // The command is created on first access and reused after that.
        return _logHabilitadoCommand ??
          (_logHabilitadoCommand = new Command<bool>(async (habilitado) => { await LogHabilitadoChanged(habilitado); }));
      }
    }
    /// <summary>
    /// The setter swaps the backing store for all instances, because _appSettings is static.
    /// </summary>
    public static ISettings AppSettings
    {
      get
      {
        if (_appSettings == null)
        {
          // PublicationOnly lets racing first reads each run the factory, but only one result is
          // kept.
          _appSettings = new Lazy<ISettings>(() => CrossSettings.Current, LazyThreadSafetyMode.PublicationOnly);

        }

        return _appSettings.Value;
      }
      set
      {
        _appSettings = new Lazy<ISettings>(() => value, LazyThreadSafetyMode.PublicationOnly);
      }
    }
    public bool DispositivoCompartido
    {
      get
      {
        return AppSettings.GetValueOrDefault(SHARED_DEVICE_KEY, BoolDefault);
      }

      set
      {
        AppSettings.AddOrUpdateValue(SHARED_DEVICE_KEY, value);
      }
    }
    public bool EnvioLogsHabilitado
    {
      get
      {
        return AppSettings.GetValueOrDefault(SEND_LOGS_ENABLED_KEY, BoolDefault);
      }

      set
      {
        AppSettings.AddOrUpdateValue(SEND_LOGS_ENABLED_KEY, value);
        // Command.Execute returns void, so the async Start or Stop runs without being awaited, and
        // the setter can return before analytics has changed state.
        LogHabilitadoCommand.Execute(value);
      }
    }
    public bool GuardarCredenciales
    {
      get
      {
        return AppSettings.GetValueOrDefault(SAVE_CRETENDIALS_KEY, BoolDefault);
      }

      set
      {
        AppSettings.AddOrUpdateValue(SAVE_CRETENDIALS_KEY, value);
      }
    }
    public string Servidor
    {
      get
      {
        return AppSettings.GetValueOrDefault(SERVER_KEY, StringDefault);
      }

      set
      {
        AppSettings.AddOrUpdateValue(SERVER_KEY, value);
      }
    }
    public int Timeout
    {
      get
      {
        return AppSettings.GetValueOrDefault(AUTHENTICATION_TIMEOUT_KEY, TimeoutDefault);
      }

      set
      {
        // Stored as given. Unlike the repository version, there is no replacement of non-positive
        // values here.
        AppSettings.AddOrUpdateValue(AUTHENTICATION_TIMEOUT_KEY, value);
      }
    }
    public string Host
    {
      get
      {
        if (!String.IsNullOrEmpty(Servidor))
        {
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
        // Uri.Port gives the scheme default when the URL has no explicit port.
        return 80;
      }
    }
    public bool IsForms { get { return ValidatorsHelpers.IsUrlForms(this.Servidor); } }

    private static Lazy<ISettings> _appSettings;

    private async Task LogHabilitadoChanged(bool habilitado)
    {
      if (habilitado)
        await InsightsAnalytics.Start();
      else
        await InsightsAnalytics.Stop();
    }
  }
}
