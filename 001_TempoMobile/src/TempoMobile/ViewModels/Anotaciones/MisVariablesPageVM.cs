/*
 * Loads the current user's variables once while a loading dialog is shown, and exposes them
 * together with a flag that drives the empty state. The constructor sets Title, and resuming sets
 * it again. InitAsync does the fetch through WebClientCaller. Every path that does not get a list
 * leaves Variables empty and SinVariables true, and only the kind of alert differs.
 */
using System.Collections.Generic;
using System.Linq;
using TempoMobile.Core;
using System.Threading.Tasks;
using TempoMobile.Core.Services.Interfaces;
using TempoMobile.ViewModels.Base;
using FenveRix.Bootstrapping;
using TempoMobile.WebClient.PCL.Models;
using Autofac;
using Acr.UserDialogs;
using TempoMobile.Core.WebApiHelpers;

namespace TempoMobile.ViewModels.Anotaciones
{
    public class MisVariablesPageVM : TMBaseViewModel
    {
        private readonly IAnotacionesService _annotationsService;
        private readonly IWebClientCaller _webClientCaller;

        private IEnumerable<Variable> _variables;
        private bool _sinVariables;

        public IEnumerable<Variable> Variables
        {
            get => _variables;
            set => SetProperty(ref _variables, value);
        }

        public bool SinVariables
        {
            get => _sinVariables;
            private set => SetProperty(ref _sinVariables, value);
        }

        public MisVariablesPageVM() : base(showLoading: true, hasMasButton: false)
        {
            _annotationsService = Bootstrapper.Container.Resolve<IAnotacionesService>();
            _webClientCaller = Bootstrapper.Container.Resolve<IWebClientCaller>();
            EstablecerTextosDeLaPantalla();
        }

        protected override async Task OnResumeActionsAsync()
        {
            await Task.Delay(0);
            EstablecerTextosDeLaPantalla();
        }

        public override async Task InitAsync()
        {
            // The using block closes the loading dialog on every exit, including the early return
            // after a successful load.
            using (UserDialogs.Instance.Loading(TMSettings.Textos.CARGANDO_DATOS))
            {
                var variablesResult = await WebClientCaller.ExecuteAction(() => _annotationsService.GetMyVariables(TMSettings.UsuarioSettings.ID));

                // A list counts as loaded only if the call succeeded and returned one; an empty
                // list still sets SinVariables to true.
                if (variablesResult.Success && variablesResult.Result?.Variables != null)
                {
                    Variables = variablesResult.Result.Variables;
                    SinVariables = !variablesResult.Result.Variables.Any();
                    return;
                }

                // An error message in the result takes precedence over an exception. The user sees
                // the generic no-connection text rather than that message.
                if (!string.IsNullOrEmpty(variablesResult?.Result?.ErrorMessage))
                {
                    Variables = Enumerable.Empty<Variable>();
                    SinVariables = true;
                    ShowAlert(TMSettings.Textos.SIN_CONEXION_SERVIDOR, TMSettings.Textos.ERROR, TMSettings.Textos.ACEPTAR);
                }
                else if (variablesResult.WebApiException != null)
                {
                    Variables = Enumerable.Empty<Variable>();
                    SinVariables = true;
                    // Unauthorized errors clear the list without showing any alert.
                    if (!variablesResult.WebApiException.IsUnauthorized)
                    {
                        // Uses the server's error message when it has text, otherwise the
                        // exception's own message.
                        var message = string.IsNullOrEmpty(variablesResult.WebApiException.Error?.message) ? variablesResult.WebApiException.Message : variablesResult.WebApiException.Error?.message;
                        ShowAlert(message ?? string.Empty, TMSettings.Textos.ERROR, TMSettings.Textos.ACEPTAR);
                    }
                }
                else
                {
                    // Reached when, for example, the call succeeded but returned no list, and
                    // there is neither an error message nor an exception; the empty state is shown
                    // silently.
                    Variables = Enumerable.Empty<Variable>();
                    SinVariables = true;
                }
            }
        }

        private void EstablecerTextosDeLaPantalla()
        {
            Title = TMSettings.Textos.MIS_VARIABLES;
        }
    }
}
