/*
 * Drives a page that lists meeting points for the logged-in user. On each normal appearance it
 * clears the list and asks the service to launch a presence list. Only if that call returns true
 * does it fetch the meeting points and map them into the bound collection. It then checks whether
 * to show the unconfirm-all action. Selecting an item opens PersonasPresentesPageVM for that
 * item's Id. While that page is open, MessagingCenter messages trigger reloads here, and the next
 * appearance consumes `_skipRefreshData` instead of reloading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using AutoMapper;
using FenveRix.Bootstrapping;
using TempoMobile.Core;
using TempoMobile.Core.Services.Interfaces;
using TempoMobile.Models.PersonasPresentes;
using TempoMobile.ViewModels.Base;
using Xamarin.Forms;
using TempoMobile.Core.WebApiHelpers;
using Autofac;
using TempoMobile.WebClient.PCL.Models;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
using Acr.UserDialogs;
using System.Collections.ObjectModel;
using PuntoReunion = TempoMobile.Models.PersonasPresentes.PuntoReunion;

namespace TempoMobile.ViewModels.PersonasPresentes
{
    public class PuntosReunionPageVM : TMBaseViewModel
    {

        private IPersonasPresentesService _personasPresentesService;
        public delegate Task PuntoReunionSelectedEventHandler(object sender, PuntoReunion e);
        /// <summary>
        /// Raised from the SelectedPuntoDeReunion setter. A handler is attached only between
        /// OnAppearingAsync and OnDisappearingAsync, so a selection made while the page is hidden
        /// navigates nowhere.
        /// </summary>
        public event PuntoReunionSelectedEventHandler OnPuntoReunionSelectedItem;

        /// <summary>
        /// Set just before navigating to the detail page. The next OnAppearingAsync reads it, skips
        /// the full reload and resets it to false.
        /// </summary>
        protected bool _skipRefreshData;

        private ObservableCollection<PuntoReunion> _puntosDeReunion;
        public ObservableCollection<PuntoReunion> PuntosDeReunion
        {
            // Created lazily so that LoadPage can Clear and CargarItems can Add before any
            // assignment.
            get { return _puntosDeReunion ?? (_puntosDeReunion = new ObservableCollection<PuntoReunion>()); }
            set { SetProperty(ref _puntosDeReunion, value); }
        }

        private PuntoReunion _selectedPuntoDeReunion;
        public PuntoReunion SelectedPuntoDeReunion
        {
            get { return _selectedPuntoDeReunion; }
            set
            {
                SetProperty(ref _selectedPuntoDeReunion, value);
                // Raised after every set, including null. The returned Task is not awaited, so the
                // setter returns once the handler reaches its first await.
                OnPuntoReunionSelectedItem?.Invoke(this, value);
            }
        }


        private string _labelSinPuntosDeReunion;
        public string LabelSinPuntosDeReunion
        {
            get => _labelSinPuntosDeReunion;
            set => SetProperty(ref _labelSinPuntosDeReunion, value);
        }

        private bool _sinPuntosDeReunion;
        public bool SinPuntosDeReunion
        {
            get { return _sinPuntosDeReunion; }
            // True after a load that mapped zero items, or after the launch call failed.
            private set { SetProperty(ref _sinPuntosDeReunion, value); }
        }

        public ICommand RefreshCommand { get; set; }
        public ICommand DesconfirmarTodosCommand { get; set; }

        private string _labelDesconfirmarTodos;

        /// <summary>
        /// Re-entrancy guard for LoadPage. A Refresh fired while a load is still running returns at
        /// once instead of clearing and refilling the collection in parallel.
        /// </summary>
        private bool launchingPresentsList = false;

        /// <summary>
        /// Backing field for IsVisibleDesconfirmarTodos, rewritten at the end of every LoadPage.
        /// </summary>
        bool _terminalesConfirmacionPermitenDenconfirmarTodos;
        public bool IsVisibleDesconfirmarTodos
        {
            get => _terminalesConfirmacionPermitenDenconfirmarTodos;
            set => SetProperty(ref _terminalesConfirmacionPermitenDenconfirmarTodos, value);
        }

        public string LabelDesconfirmarTodos
        {
            get => _labelDesconfirmarTodos;
            set => SetProperty(ref _labelDesconfirmarTodos, value);
        }

        public PuntosReunionPageVM()
        {
            _personasPresentesService = Bootstrapper.Container.Resolve<IPersonasPresentesService>();
            RefreshCommand = new Command(async () => await Refresh());
            DesconfirmarTodosCommand = new Command(async () => await DesconfirmarTodos());
        }

        public override async Task OnAppearingAsync()
        {
            // On return from the detail page, the base call, the texts and the reload are all
            // skipped, and the list keeps whatever the message handlers left in it.
            if (!_skipRefreshData)
            {
                await base.OnAppearingAsync();
                EstablecerTextosDeLaPantalla();
                await LoadPage();
            }
            else
            {
                // The confirm and pending messages only matter while the detail page is on top, so
                // they are dropped once this page shows again.
                UnsubscribeToMessages();
                await Task.Delay(0);
                _skipRefreshData = false;
            }
            // Paired with the removal in OnDisappearingAsync, which keeps one handler attached per
            // visible period.
            OnPuntoReunionSelectedItem += Handle_OnPuntoReunionSelectedItem;
        }

        public override async Task OnDisappearingAsync()
        {
            await base.OnDisappearingAsync();
            OnPuntoReunionSelectedItem -= Handle_OnPuntoReunionSelectedItem;
        }

        protected override async Task OnResumeActionsAsync()
        {
            // Completes immediately. Only the screen texts are refreshed on resume, and the list
            // is not reloaded.
            await Task.Delay(0);
            EstablecerTextosDeLaPantalla();
        }

        private void EstablecerTextosDeLaPantalla()
        {
            Title = TMSettings.Textos.PERSONAS_PRESENTES;
            LabelSinPuntosDeReunion = TMSettings.Textos.SIN_PERSONAS_FILTRO;
            LabelDesconfirmarTodos = TMSettings.Textos.DESCONFIRMAR_TODOS;
        }

        /// <summary>
        /// Returns true only when the call succeeded and the service reported true. A fixed
        /// two-second wait runs under the loading indicator first. On failure the alert text is the
        /// API error body message if non-empty, else the exception message. Without an exception,
        /// the text is the server or internet connectivity message. Unauthorized failures, and
        /// calls that succeed with false, show no alert.
        /// </summary>
        private async Task<bool> LanzarListadoPresentes()
        {
            bool listadoPresentesLanzado = false;
            int usuarioConectado = TMSettings.UsuarioSettings.ID;

            using (ShowLoading(TMSettings.Textos.CARGANDO_DATOS))
            {
                await Task.Delay(2000);
                var webResult = await WebClientCaller.ExecuteAction(() => _personasPresentesService.LanzarListadoPresentes(usuarioConectado));
                if (webResult.Success && webResult.Result)
                {
                    listadoPresentesLanzado = true;
                    return listadoPresentesLanzado;
                }

                if (!webResult.Success && !(webResult.WebApiException?.IsUnauthorized == true))
                {
                    var message = webResult.WebApiException != null
                    ? (string.IsNullOrEmpty(webResult.WebApiException.Error?.message)
                        ? webResult.WebApiException.Message
                        : webResult.WebApiException.Error?.message)
                    : webResult.NoConnectivity ? (webResult.NoServerConnectivity
                                                    ? TMSettings.Textos.SIN_CONEXION_SERVIDOR
                                                    : TMSettings.Textos.SIN_CONEXION_INTERNET)
                    : TMSettings.Textos.SIN_CONEXION_SERVIDOR;

                    var config = new AlertConfig { Message = message ?? string.Empty, Title = TMSettings.Textos.ERROR, OkText = TMSettings.Textos.ACEPTAR };
                    ShowAlert(config);
                }
            }

            return listadoPresentesLanzado;
        }

        /// <summary>
        /// Appends to the collection without clearing it, so every caller clears first. On failure
        /// SinPuntosDeReunion keeps its previous value. Unauthorized exceptions fall through to the
        /// empty branch and raise no alert. A failure with neither an exception nor a connectivity
        /// flag shows the server message.
        /// </summary>
        private async Task CargarItems()
        {
            int usuarioConectado = TMSettings.UsuarioSettings.ID;
            using (ShowLoading(TMSettings.Textos.CARGANDO_DATOS))
            {
                var webResult = await WebClientCaller.ExecuteAction(() => _personasPresentesService.GetPuntosReunion(usuarioConectado));
                if (webResult.Success)
                {
                    foreach (var item in Mapper.Map<List<PuntoReunion>>(webResult.Result.PuntosReunion))
                    {
                        PuntosDeReunion.Add(item);
                    }
                    // For example, if the mapping yields 0 items, this is true and the empty-state
                    // label is shown. If it yields 3, it is false.
                    SinPuntosDeReunion = !PuntosDeReunion.Any();
                }
                else if (webResult.WebApiException != null && !webResult.WebApiException.IsUnauthorized)
                {
                    var message = string.IsNullOrEmpty(webResult.WebApiException.Error?.message)
                        ? webResult.WebApiException.Message
                        : webResult.WebApiException.Error?.message;

                    var config = new AlertConfig { Message = message ?? string.Empty, Title = TMSettings.Textos.ERROR, OkText = TMSettings.Textos.ACEPTAR };
                    ShowAlert(config);
                }
                else if (webResult.WebApiException != null)
                {
                }
                else if (webResult.NoConnectivity)
                {
                    var message = webResult.NoServerConnectivity
                        ? TMSettings.Textos.SIN_CONEXION_SERVIDOR
                        : TMSettings.Textos.SIN_CONEXION_INTERNET;

                    var config = new AlertConfig { Message = message, Title = TMSettings.Textos.ERROR, OkText = TMSettings.Textos.ACEPTAR };
                    ShowAlert(config);
                }
                else
                {
                    var config = new AlertConfig { Message = TMSettings.Textos.SIN_CONEXION_SERVIDOR, Title = TMSettings.Textos.ERROR, OkText = TMSettings.Textos.ACEPTAR };
                    ShowAlert(config);
                }
            }
        }

        /// <summary>
        /// Null is ignored, since clearing the selection also raises the event. The flag and the
        /// subscription are set before the push so that they are in place when the detail page
        /// closes. int.Parse throws if Id is not numeric.
        /// </summary>
        private async Task Handle_OnPuntoReunionSelectedItem(object sender, PuntoReunion e)
        {
            if (e != null)
            {
                _skipRefreshData = true;
                SubscribeToMessages();
                await Navigator.PushAsync<PersonasPresentesPageVM>(vm => vm.InitData(int.Parse(e.Id)));
            }
        }

        /// <summary>
        /// Ordering matters: the clear happens before the launch, and items are loaded only after a
        /// successful launch. The guard is released before the permission check, so that check can
        /// overlap a later load.
        /// </summary>
        private async Task LoadPage()
        {
            if (launchingPresentsList) { return; }

            launchingPresentsList = true;

            PuntosDeReunion.Clear();
            if (await LanzarListadoPresentes())
            {
                await CargarItems();
            }
            else
            {
                SinPuntosDeReunion = true;
                // Replaces the text set by EstablecerTextosDeLaPantalla. It stays until the next
                // full appearance or resume sets the texts again.
                LabelSinPuntosDeReunion = TMSettings.Textos.SIN_PERSONAS_ASOCIADAS;
            }

            launchingPresentsList = false;

            var permiso = await TienePermisoParaDesconfirmarTodos();
            IsVisibleDesconfirmarTodos = permiso;
        }

        private async Task Refresh()
        {
            await LoadPage();
        }

        /// <summary>
        /// Reloads only if an item with the same Id is listed and its PendientesConfirmacion has a
        /// value. The reload reruns CargarItems, not the launch call.
        /// </summary>
        private async Task MarkAsConfirmed(PuntoReunion puntoReunion)
        {
            if (PuntosDeReunion.Any(e => e.Id == puntoReunion.Id))
            {
                if (PuntosDeReunion.FirstOrDefault(e => e.Id == puntoReunion.Id).PendientesConfirmacion.HasValue)
                {
                    PuntosDeReunion.Clear();
                    await CargarItems();
                }
            }
        }

        /// <summary>
        /// Same test and reload as MarkAsConfirmed. Both messages lead to a full refetch rather
        /// than a local edit of the item.
        /// </summary>
        private async Task MarkAsPending(PuntoReunion puntoReunion)
        {
            if (PuntosDeReunion.Any(e => e.Id == puntoReunion.Id))
            {
                if (PuntosDeReunion.FirstOrDefault(e => e.Id == puntoReunion.Id).PendientesConfirmacion.HasValue)
                {
                    PuntosDeReunion.Clear();
                    await CargarItems();
                }
            }
        }

        private void SubscribeToMessages()
        {
            // Registered with this instance as subscriber. UnsubscribeToMessages must remove both
            // keys with the same payload type.
            MessagingCenter.Subscribe<PuntoReunion>(this, "MarkAsConfirmed_PuntosReunion", async (PuntoReunion person) =>
            {
                await MarkAsConfirmed(person);
            });
            MessagingCenter.Subscribe<PuntoReunion>(this, "MarkAsPending_PuntosReunion", async (PuntoReunion person) =>
            {
                await MarkAsPending(person);
            });
        }

        private void UnsubscribeToMessages()
        {
            MessagingCenter.Unsubscribe<PuntoReunion>(this, "MarkAsConfirmed_PuntosReunion");
            MessagingCenter.Unsubscribe<PuntoReunion>(this, "MarkAsPending_PuntosReunion");
        }

        /// <summary>
        /// Asks for confirmation first, and a cancel does nothing. On success Refresh reruns the
        /// whole LoadPage, including the launch call and the permission check. Errors are reported
        /// with the same branches as CargarItems.
        /// </summary>
        private async Task DesconfirmarTodos()
        {
            var res = await UserDialogs.Instance.ConfirmAsync(TMSettings.Textos.DESCONFIRMAR_TODOS_MENSAJE, TMSettings.Textos.CONFIRMAR, TMSettings.Textos.ACEPTAR, TMSettings.Textos.CANCELAR);
            if (res)
            {
                int usuarioConectado = TMSettings.UsuarioSettings.ID;
                using (ShowLoading(TMSettings.Textos.CARGANDO_DATOS))
                {
                    var webResult = await WebClientCaller.ExecuteAction(() => _personasPresentesService.PostPersonasPresentesDesconfirmarTodos(usuarioConectado));
                    if (webResult.Success)
                    {
                        // Runs while this method's loading indicator is still open, so LoadPage's
                        // own indicators nest inside it.
                        await Refresh();
                    }
                    else if (webResult.WebApiException != null && !webResult.WebApiException.IsUnauthorized)
                    {
                        var message = string.IsNullOrEmpty(webResult.WebApiException.Error?.message)
                            ? webResult.WebApiException.Message
                            : webResult.WebApiException.Error?.message;

                        var config = new AlertConfig { Message = message ?? string.Empty, Title = TMSettings.Textos.ERROR, OkText = TMSettings.Textos.ACEPTAR };
                        ShowAlert(config);
                    }
                    else if (webResult.WebApiException != null)
                    {
                    }
                    else if (webResult.NoConnectivity)
                    {
                        var message = webResult.NoServerConnectivity
                            ? TMSettings.Textos.SIN_CONEXION_SERVIDOR
                            : TMSettings.Textos.SIN_CONEXION_INTERNET;

                        var config = new AlertConfig { Message = message, Title = TMSettings.Textos.ERROR, OkText = TMSettings.Textos.ACEPTAR };
                        ShowAlert(config);
                    }
                    else
                    {
                        var config = new AlertConfig { Message = TMSettings.Textos.SIN_CONEXION_SERVIDOR, Title = TMSettings.Textos.ERROR, OkText = TMSettings.Textos.ACEPTAR };
                        ShowAlert(config);
                    }
                }
            }
        }

        /// <summary>
        /// The service is called only when the local PERSONAL_PRESENTE_DESCONFIRMAR_TODOS
        /// permission is set. The result is true only if that call succeeded and returned true. A
        /// failed call shows no alert and simply hides the action.
        /// </summary>
        private async Task<bool> TienePermisoParaDesconfirmarTodos()
        {
            int usuarioConectado = TMSettings.UsuarioSettings.ID;
            using (ShowLoading(TMSettings.Textos.CARGANDO_DATOS))
            {
                if (TMSettings.PermisosSettings.PERSONAL_PRESENTE_DESCONFIRMAR_TODOS) {
                    var webResult = await WebClientCaller.ExecuteAction(() => _personasPresentesService.TerminalesConfirmacionPermitenDenconfirmarTodos(usuarioConectado));
                    if (webResult.Result && webResult.Success)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
