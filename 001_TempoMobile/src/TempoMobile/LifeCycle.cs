/*
 * Relays the platform's lifecycle and user events to subscribers through one lazily created shared
 * instance, raising each event with typeof(Lifecycle) as sender and empty args. It also drives the
 * inactivity Timeout on shared devices: resuming always restarts it, touches restart it only while
 * NotifyOnTouchEvent is on, and changing that property starts or stops it. The instance resolves
 * IConfiguracionService from Bootstrapper.Container when first created, so Instance must not be
 * read before the container is built.
 */
using TempoMobile.Core.NotificationCenter;
using TempoMobile.Core.Services.Interfaces;
using System;
using Autofac;
using FenveRix.Bootstrapping;

namespace TempoMobile
{
    public class Lifecycle
    {
        private static Lifecycle _lifecycle;
        IConfiguracionService _configuracionService;

        public static Lifecycle Instance
        {
            get
            {
                if (_lifecycle == null)
                {
                    _lifecycle = new Lifecycle();
                }
                return _lifecycle;
            }
        }

        private Lifecycle()
        {
            _configuracionService = Bootstrapper.Container.Resolve<IConfiguracionService>();
        }

        public bool BackButtonOverridden { get; set; } = false;

        #region Lifecycle to Events

        public event EventHandler OnTouchEvent;
        public event EventHandler OnCreate;
        public event EventHandler OnStart;
        public event EventHandler OnResume;
        public event EventHandler OnPause;
        public event EventHandler OnStop;
        public event EventHandler OnDestroy;
        public event EventHandler OnUserAuthentication;
        public event EventHandler OnUserLogout;
        private bool _notifyOnTouchEvent;
        #endregion

        #region "Raising Events"
        /// <summary>
        /// Unless NotifyOnTouchEvent has been set to true, touches are ignored entirely: they
        /// neither restart the timeout nor reach OnTouchEvent subscribers.
        /// </summary>
        public void RaiseOnTouchEvent()
        {
            if (_notifyOnTouchEvent)
            {
                IniciarTimeoutEnDispositivoCompartido();
                OnTouchEvent?.Invoke(typeof(Lifecycle), EventArgs.Empty);
            }
        }

        public void RaiseOnCreate()
        {
            OnCreate?.Invoke(typeof(Lifecycle), EventArgs.Empty);
        }

        public void RaiseOnStart()
        {
            OnStart?.Invoke(typeof(Lifecycle), EventArgs.Empty);
        }

        /// <summary>
        /// Unlike a touch, a resume restarts the shared-device timeout whatever NotifyOnTouchEvent
        /// holds.
        /// </summary>
        public void RaiseOnResume()
        {
            IniciarTimeoutEnDispositivoCompartido();
            OnResume?.Invoke(typeof(Lifecycle), EventArgs.Empty);
        }

        public void RaiseOnPause()
        {
            OnPause?.Invoke(typeof(Lifecycle), EventArgs.Empty);
        }

        public void RaiseOnStop()
        {
            OnStop?.Invoke(typeof(Lifecycle), EventArgs.Empty);
        }

        public void RaiseOnDestroy()
        {
            OnDestroy?.Invoke(typeof(Lifecycle), EventArgs.Empty);
        }

        public void RaiseOnUserAuthentication()
        {
            OnUserAuthentication?.Invoke(typeof(Lifecycle), EventArgs.Empty);
        }

        public void RaiseOnUserLogout()
        {
            OnUserLogout?.Invoke(typeof(Lifecycle), EventArgs.Empty);
        }
        #endregion

        /// <summary>
        /// Setting true turns on touch forwarding and starts the timeout at once. Setting false
        /// stops the timeout, though a later resume starts it again.
        /// </summary>
        public bool NotifyOnTouchEvent
        {
            get => _notifyOnTouchEvent;
            set
            {
                _notifyOnTouchEvent = value;

                if (value)
                {
                    IniciarTimeoutEnDispositivoCompartido();
                }
                else
                {
                    DetenerTimeoutEnDispositivoCompartido();
                }
            }
        }

        #region private methods..

        /// <summary>
        /// On a non-shared device both helpers do nothing, so touch and resume events never start a
        /// timeout there.
        /// </summary>
        private void IniciarTimeoutEnDispositivoCompartido()
        {
            if (_configuracionService.DispositivoCompartido)
                Timeout.Instance.Iniciar(_configuracionService.Timeout);
        }

        private void DetenerTimeoutEnDispositivoCompartido()
        {
            if (_configuracionService.DispositivoCompartido)
                Timeout.Instance.Detener();
        }
        #endregion
    }


}
