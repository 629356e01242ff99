using System;
using System.Windows.Input;
using FenveRix.Controls;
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

        /// <summary>
        /// Lo que la celda del tiempo de espera lee de su contexto: su texto, su valor (horas:minutos) y su modo.
        /// </summary>
        public string Text => TMSettings.Textos.TIEMPO_DE_ESPERA;
        public string Value => $"{(int)Time.TotalHours:00}:{Time.Minutes:00}";
        public TimePickerMode Mode => TimePickerMode.LinearHorizontal;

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
