/*
 * Page view models derive from this. Title, Icon and IsBusy notify only on real changes, and the
 * navigator comes lazily from the Autofac container. Every lifecycle hook is an empty virtual
 * except OnAppearingAsync, which drives OnStart. Alerts and loading indicators go through the
 * shared UserDialogs instance.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Autofac;
using FenveRix.Bootstrapping;
using FenveRix.Navigation;

namespace FenveRix.ViewModels
{
    /// <summary>
    /// Base de los view models de las páginas: navegación, diálogos y ciclo de vida de la página.
    /// </summary>
    public abstract class ViewModelBase : BindableModel, IViewModel
    {
        #region Fields

        INavigator _navigator;
        /// <summary>
        /// Set by the first appearance and never cleared, so OnStart runs once per instance.
        /// </summary>
        bool _started;

        string _title;
        string _icon;
        bool _isBusy;

        #endregion

        #region Properties

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public string Icon
        {
            get => _icon;
            set => SetProperty(ref _icon, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        /// <summary>
        /// Resolved on first read and cached, so the container only needs to be ready by then.
        /// </summary>
        public INavigator Navigator => _navigator ?? (_navigator = Bootstrapper.Container.Resolve<INavigator>());

        #endregion

        #region Lifecycle

        /// <summary>
        /// Se ejecuta cada vez que aparece la página; la primera vez ejecuta antes OnStart.
        /// </summary>
        public virtual async Task OnAppearingAsync()
        {
            // Overrides must await base.OnAppearingAsync, or OnStart never runs.
            if (!_started)
            {
                // Set before awaiting, so an appearance during a slow OnStart won't start it
                // twice; an OnStart that fails is not retried.
                _started = true;
                await OnStart();
            }
        }

        public virtual Task OnDisappearingAsync()
        {
            return Task.CompletedTask;
        }

        protected virtual Task OnStart()
        {
            return Task.CompletedTask;
        }

        public virtual void Init()
        {
        }

        public virtual Task InitAsync()
        {
            return Task.CompletedTask;
        }

        public virtual void NavigatedTo()
        {
        }

        public virtual void NavigatedFrom()
        {
        }

        public virtual Task ReceiveParam(object param)
        {
            return Task.CompletedTask;
        }

        public virtual Task ExecuteAction(params object[] args)
        {
            return Task.CompletedTask;
        }

        public void SetState<TViewModel>(Action<TViewModel> setStateAction)
        {
            // Lets a caller change typed properties in one call; a TViewModel that this instance
            // isn't throws InvalidCastException.
            setStateAction((TViewModel)(object)this);
        }

        #endregion

        #region Dialogs

        protected void ShowAlert(AlertConfig config)
        {
            UserDialogs.Instance.Alert(config);
        }

        protected void ShowAlert(string message, string title, string okText)
        {
            ShowAlert(new AlertConfig { Message = message, Title = title, OkText = okText });
        }

        protected IProgressDialog ShowLoading(string title)
        {
            // The caller must hide or dispose the returned dialog to remove the indicator.
            return UserDialogs.Instance.Loading(title);
        }

        #endregion
    }
}
