using System;
using System.Windows.Input;
using TempoMobile.Core;
using TempoMobile.Core.NotificationCenter;
using TempoMobile.ViewModels.Base;
using Xamarin.Forms;

namespace TempoMobile.ViewModels
{
    /// <summary>
    /// Configuración del dispositivo: dispositivo compartido y tiempo de inactividad hasta el cierre de sesión.
    /// </summary>
    public class ConfiguracionPageVM : TMBaseViewModel
    {
        #region Fields

        private bool _isSharedDevice;
        private TimeSpan _time;

        #endregion

        #region Properties

        public bool IsSharedDevice
        {
            get => _isSharedDevice;
            set => SetProperty(ref _isSharedDevice, value);
        }

        public TimeSpan Time
        {
            get => _time;
            set => SetProperty(ref _time, value);
        }

        public ICommand IsSharedDeviceChangedCommand => new Command(() =>
        {
            if (!IsSharedDevice)
            {
                Timeout.Instance.Detener();
            }
        });

        public ICommand SaveCommand => new Command(() =>
        {
            ConfiguracionService.DispositivoCompartido = IsSharedDevice;
            ConfiguracionService.Timeout = (int)Time.TotalMilliseconds;
            ShowAlert(TMSettings.Textos.DATOS_GUARDADOS_TEXT, TMSettings.Textos.CONFIGURACION, TMSettings.Textos.ACEPTAR);
        });

        #endregion

        #region Constructor

        public ConfiguracionPageVM() : base(TMSettings.Textos.CONFIGURACION)
        {
            _isSharedDevice = ConfiguracionService.DispositivoCompartido;
            _time = TimeSpan.FromMilliseconds(ConfiguracionService.Timeout);
        }

        #endregion
    }
}
