/*
 * Shows one team member's detail page. The caller passes a PersonaDetalle through InitParameters
 * and sets IsEquipo. On each appearance the view model sets the title, fetches fresh detail from
 * the server, merges it into that same object and rebuilds the grouped table in Options. With
 * IsEquipo set, the table also gets schedule rows, daily and hourly incident rows and, when there
 * is one, the last punch; the contact group is always built. Rows carry the commands that start a
 * call, compose an email or open the map of the last punch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Autofac;
using AutoMapper;
using Plugin.Settings.Abstractions;
using FenveRix.Behaviors;
using TempoMobile.Core;
using TempoMobile.Models;
using TempoMobile.Models.Equipo;
using FenveRix.Messaging;
using TempoMobile.Core.Services.Interfaces;
using TempoMobile.ViewModels.Base;
using TempoMobile.ViewModels.Common;
using PersonaDetalleWebApi = TempoMobile.WebClient.PCL.Models.PersonaDetalle;
using TempoMobile.Core.WebApiHelpers;
using Xamarin.Forms;
using static FenveRix.Bootstrapping.Bootstrapper;
using System.Globalization;
using static TempoMobile.Core.TMSettings;

namespace TempoMobile.ViewModels.EquipoBloc
{
    public class PersonPageVM : TMBaseViewModel
    {
        #region Constants

        /// <summary>
        /// Tags that InitializeTable passes to the cell model constructors to mark which kind of
        /// row each cell is.
        /// </summary>
        public const string HORARIO_IDENTIFICADOR = "Horario";
        public const string INCIDENCIA_IDENTIFICADOR = "Incidencia";
        public const string INCIDENCIA_HORARIA_IDENTIFICADOR = "Incidencia";
        public const string TERMINAL_IDENTIFICADOR = "Terminal";
        public const string COMENTARIO_IDENTIFICADOR = "Comentario";
        public const string TELEFONO_MOVIL_IDENTIFICADOR = "TelefonoPersonal";
        public const string TELEFONO_EMPRESA_IDENTIFICADOR = "TelefonoEmpresa";
        public const string EMAIL_IDENTIFICADOR = "Email";
        public const string ULTIMO_MARCAJE_IDENTIFICADOR = "UltimoMarcaje";
        private const Int32 ID_CAMPO_NO_SELECCIONADO = -1;

        #endregion

        #region Private Properties

        /// <summary>
        /// Holds both the input set by InitParameters and the object LoadPersona updates in place;
        /// InitializeTable reads it afterwards.
        /// </summary>
        private PersonaDetalle _person;
        private ItemGroupsViewModel _options;

        private IMessagingService _messagingService;
        private IEquipoBlocService _equipoBlocService;
        private IWebClientCaller _webClientCaller;
        /// <summary>
        /// Culture chosen once in the constructor and used only for the short date format of the
        /// daily incident range.
        /// </summary>
        private CultureInfo _cultura;
        private string _ultimoMarcajeString;

        #endregion

        #region Public Properties

        public PersonaDetalle Persona
        {
            get { return _person; }
            set { this.SetProperty(ref _person, value); }
        }

        /// <summary>
        /// Bound text of the last punch, copied from Persona.UltimoMarcajeString in LoadPersona.
        /// </summary>
        public String UltimoMarcajeString
        {
            get => _ultimoMarcajeString;
            set => this.SetProperty(ref _ultimoMarcajeString, value);
        }

        /// <summary>
        /// Set by the caller before the page appears; when false, only the contact group is built
        /// and UltimoMarcajeString is set to an empty string.
        /// </summary>
        public bool IsEquipo { get; set; }

        /// <summary>
        /// InitializeTable replaces this with a new instance on every call, so the bound table is
        /// rebuilt rather than edited.
        /// </summary>
        public ItemGroupsViewModel Options
        {
            get => _options;
            set => this.SetProperty(ref _options, value);
        }

        public ICommand MakeCallCommand { get; private set; }

        public ICommand SendEmailCommand { get; private set; }

        public ICommand NavigateToMapCommand { get; private set; }

        public ICommand ClickComentarioCommand { get; private set; }

        #endregion

        #region Constructor

        public PersonPageVM() : base()
        {
            // Runs first so _cultura is ready before any table is built.
            GetCultureUsuarioConectado();
            // Services come from the global Autofac container, so the constructor takes no
            // arguments.
            _equipoBlocService = Container.Resolve<IEquipoBlocService>();
            _messagingService = Container.Resolve<IMessagingService>();
            _webClientCaller = Container.Resolve<IWebClientCaller>();

            MakeCallCommand = new Command<object>(async (obj) =>
            {
                // The parameter is the tapped row's cell model, and its SecondaryLabel holds the
                // number. The blank placeholder rows that InitializeTable adds when there are no
                // phones have an empty label, so tapping them does nothing.
                if (obj != null && obj is SMLinearTextCellModel)
                {
                    String telefono = ((SMLinearTextCellModel)(obj)).SecondaryLabel;
                    if (!String.IsNullOrEmpty(telefono))
                    {
                        await MakeCall(telefono);
                    }
                }
            });

            //commands for email clicked
            this.SendEmailCommand = new Command<object>(async (obj) =>
            {
                // Same pattern as MakeCallCommand: SecondaryLabel holds the address, and blank
                // placeholder rows are ignored.
                if (obj != null && obj is SMLinearTextCellModel)
                {
                    string email = ((SMLinearTextCellModel)(obj)).SecondaryLabel;
                    if (!String.IsNullOrEmpty(email))
                    {
                        await SendEmailAsync(email);
                    }
                }
            });

            //commands for click on comment
            this.ClickComentarioCommand = new Command(async () => 
            {
                await NavigateToComentarioPage();
            });


            this.NavigateToMapCommand =
                new Command(async () => { await NavigateToMap(); });
        }


        #endregion

        #region InitParams

        /// <summary>
        /// Must be called before the page appears. LoadPersona needs an Id above zero to fetch
        /// anything, and InitializeTable reads Persona's members without a null check.
        /// </summary>
        public void InitParameters(PersonaDetalle persona)
        {
            Persona = persona;
        }

        #endregion

        #region Public Override Methods

        public override async Task OnAppearingAsync()
        {
            await base.OnAppearingAsync();
            // Order matters: the title is set first, then LoadPersona merges server data into
            // Persona, and only then is the table built, so it shows the fresh values; when the
            // load fails or is skipped, the table is built from what Persona already held.
            this.EstablecerTextosDeLaPantalla();
            await this.LoadPersona();
            InitializeTable();
        }

        public override async Task OnDisappearingAsync()
        {
            await base.OnDisappearingAsync();
        }

        protected override async Task OnResumeActionsAsync()
        {
            // Only the title is refreshed on resume; the person data and the table stay as they
            // were built on appearing.
            await Task.Delay(0);
            this.EstablecerTextosDeLaPantalla();
        }

        #endregion

        #region Private Methods

        private void EstablecerTextosDeLaPantalla()
        {
            //realizar la pantalla
            this.Title = Textos.CONTACTO;
        }

        private async Task LoadPersona()
        {
            // A missing person, or an Id of zero or less, skips the request and leaves Persona
            // untouched.
            if (this.Persona != null && this.Persona.Id  > 0)
            {
                var usuarioConectado = UsuarioSettings.ID;
                // The request is made with the connected user's ID and goes through
                // _webClientCaller, whose result exposes Success, Result and WebApiException.
                var result = await this._webClientCaller.ExecuteAction(() => this._equipoBlocService.GetPersona(usuarioConectado, this.Persona.Id));
                if (result.Success)
                {
                    // The mapped copy is not assigned to Persona. Only the listed fields are
                    // copied onto the existing instance, so fields such as Id and Comentario keep
                    // the values given in InitParameters.
                    PersonaDetalle persona = AutoMapper.Mapper.Map<PersonaDetalle>(result.Result);
                    this.Persona.Emails = persona.Emails;
                    this.Persona.TelefonosMovil = persona.TelefonosMovil;
                    this.Persona.TelefonosEmpresa = persona.TelefonosEmpresa;
                    this.Persona.AnotacionIncidencia = persona.AnotacionIncidencia;
                    this.Persona.AnotacionesIncideciaPorHoras = persona.AnotacionesIncideciaPorHoras;
                    this.Persona.HorarioReal = persona.HorarioReal;
                    this.Persona.UltimoMarcaje = persona.UltimoMarcaje;
                    // Filled only for team members; otherwise it is set to an empty string.
                    UltimoMarcajeString = IsEquipo ? Persona.UltimoMarcajeString : string.Empty;
                }
                else
                {
                    // An unauthorized error shows no alert here; every other failure shows the
                    // generic server-connection message.
                    if (!result.WebApiException.IsUnauthorized)
                    {
                        var alertconfig = new Acr.UserDialogs.AlertConfig()
                        {
                            Message = Textos.SIN_CONEXION_SERVIDOR,
                            Title = Textos.ERROR,
                            OkText = Textos.ACEPTAR,
                        };
                        ShowAlert(alertconfig);
                    }
                }
            }
        }

        private async Task MakeCall(string tlf)
        {
            try
            {
                // The messaging service places the call, and the type of exception it throws
                // decides which message the user sees.
                await _messagingService.MakeCall(tlf);
            }
            catch (ArgumentNullException)
            {
                // Each message is read from Textos by key, with the Spanish text as the fallback
                // when the key is not found.
                string text = Textos.GetValueOrDefault("ap_error_Llamar_el_telefono_no_puede_contener_espacios","Para llamar por telefono es necesario que este guardado sin espacios.");
                ShowAlert(text, Textos.ERROR, Textos.ACEPTAR);
            }
            catch (Xamarin.Essentials.FeatureNotSupportedException)
            {
                string text = Textos.GetValueOrDefault("ap_error_Llamar_el_telefono_no_soporta_la_funcion_llamar_desde_otra_aplicacion","El telefono no soporta llamadas desde otra aplicacion.");
                ShowAlert(text, Textos.ERROR, Textos.ACEPTAR);
            }
            //other exceptions are not catched in here
            catch (Exception ex)
            {
                // Any other exception leaves MakeCall and propagates out of the command's async
                // lambda.
                throw ex;
            }

        }

        private async Task SendEmailAsync(string email)
        {
            try
            {
                // Only FeatureNotSupportedException produces an alert; any other exception from
                // the messaging service is swallowed without feedback.
                await _messagingService.SendEmailAsync(email);
            }
            catch (Xamarin.Essentials.FeatureNotSupportedException)
            {
                string text = Textos.GetValueOrDefault("ap_error_email_el_telefono_no_soporta_la_funcion_enviar_mail_desde_otra_aplicacion","El telefono no soporta envio de correos desde otra aplicacion.");
                ShowAlert(text, Textos.ERROR, Textos.ACEPTAR);
            }
            catch (Exception)
            {
                ///do nothing in this case
            }

        }

        private void InitializeTable()
        {
            // Groups are added in display order: for team members, the untitled schedule and
            // incident group and then the last punch group; after those, the contact group.
            var secciones = new List<ItemGroupViewModel>();

            if (IsEquipo)
            {
                var horarioCell = new ItemViewModel<SMLinearTextCellModel>(
                    Textos.HORARIO,
                    new SMLinearTextCellModel(HORARIO_IDENTIFICADOR)
                    {
                        MainLabel = Textos.HORARIO,
                        SecondaryLabel = Persona.HorarioReal,
                    },
                    typeof(Views.Cells.SMLinearTextCell));

                IItemViewModel incidenciaCell;

                // A daily incident gets the richer incident cell, with its date range in
                // _cultura's short date format; a missing end date leaves nothing after the dash.
                if (Persona.AnotacionIncidencia != null)
                {
                    var smIncidenciaCellModel = new SMIncidenciaCellModel(INCIDENCIA_IDENTIFICADOR)
                    {
                        MainLabel = Textos.INCIDENCIA_DIARIA,
                        SecondaryLabel = Persona.AnotacionIncidencia.Incidencia,
                        RangoFechas =
                            $"{Persona.AnotacionIncidencia.FechaInicio.ToString("d", _cultura)} - {Persona.AnotacionIncidencia.FechaFin?.ToString("d", _cultura) ?? string.Empty}",
                    };

                    incidenciaCell = new ItemViewModel<SMIncidenciaCellModel>(
                        Textos.INCIDENCIA_DIARIA,
                        smIncidenciaCellModel,
                        typeof(Views.Cells.SMIncidenciaCell));
                }
                else
                {
                    // With no daily incident, a plain row with an empty value keeps the daily
                    // incident label on screen.
                    incidenciaCell = new ItemViewModel<SMLinearTextCellModel>(
                        Textos.INCIDENCIA_DIARIA,
                        new SMLinearTextCellModel(INCIDENCIA_IDENTIFICADOR)
                        {
                            MainLabel = Textos.INCIDENCIA_DIARIA,
                            SecondaryLabel = string.Empty,
                        },
                        typeof(Views.Cells.SMLinearTextCell));
                }

                var seccionIncidenciaPorHora = new List<IItemViewModel>();

                if (Persona.AnotacionesIncideciaPorHoras != null && Persona.AnotacionesIncideciaPorHoras.Any())
                {
                    foreach (var anotacionHoras in Persona.AnotacionesIncideciaPorHoras)
                    {
                        // HoraInicio and HoraFin are minutes from midnight, so 510 and 1050 become
                        // 08:30 - 17:30; because hh shows only the hours part of the TimeSpan,
                        // 1440 minutes displays as 00:00.
                        var incidenciaHorasCell = new ItemViewModel<SMIncidenciaCellModel>(
                            Textos.INCIDENCIA_HORARIA,
                            new SMIncidenciaCellModel(INCIDENCIA_IDENTIFICADOR)
                            {
                                MainLabel = Textos.INCIDENCIA_HORARIA,
                                SecondaryLabel = anotacionHoras.Incidencia,
                                RangoFechas = $"{TimeSpan.FromMinutes(anotacionHoras.HoraInicio).ToString(@"hh\:mm")} - {TimeSpan.FromMinutes(anotacionHoras.HoraFin).ToString(@"hh\:mm")}",
                            },
                            typeof(Views.Cells.SMIncidenciaCell));

                        seccionIncidenciaPorHora.Add(incidenciaHorasCell);
                    }
                }
                else
                {
                    // With no hourly incidents, one blank row stands in so the section still shows
                    // its label.
                    var inicidenciaDefaultCell = new ItemViewModel<SMLinearTextCellModel>(
                        Textos.INCIDENCIA_HORARIA,
                        new SMLinearTextCellModel(INCIDENCIA_IDENTIFICADOR)
                        {
                            MainLabel = Textos.INCIDENCIA_HORARIA,
                            SecondaryLabel = string.Empty,
                        },
                        typeof(Views.Cells.SMLinearTextCell));

                    seccionIncidenciaPorHora.Add(inicidenciaDefaultCell);
                }

                // The schedule and the daily incident come first, followed by the hourly incident
                // rows.
                var seccion1 = new List<IItemViewModel>
                {
                    horarioCell,
                    incidenciaCell,
                };
                seccion1.AddRange(seccionIncidenciaPorHora);

                secciones.Add(new ItemGroupViewModel(string.Empty, seccion1));

                var seccionUltimoMarcaje = new List<IItemViewModel>();
                if (Persona.UltimoMarcaje != null)
                {
                    // Tapping this cell runs NavigateToMapCommand, which opens the map only when
                    // the punch has usable coordinates.
                    var ultimoMarcajeCell = new ItemViewModel<SMUltimoMarcajeCellPersonaModel>(
                        Textos.ULTIMO_MARCAJE,
                        new SMUltimoMarcajeCellPersonaModel(ULTIMO_MARCAJE_IDENTIFICADOR)
                        {
                            MainLabel = Persona.UltimoMarcaje.Detalle,
                            ImageGeoVisibility = Persona.UltimoMarcaje.MarcajeGeolocalizado,
                            TerminalMainLabel = Textos.TERMINAL,
                            TerminalSecondaryLabel = Persona.UltimoMarcaje.Terminal,
                            IncidenciaMainLabel = Textos.INCIDENCIA,
                            IncidenciaSecondaryLabel = Persona.UltimoMarcaje.Incidencia,
                            TareaMainLabel = Textos.TAREA,
                            TareaSecondaryLabel = Persona.UltimoMarcaje.Tarea,
                            ClickCommand = this.NavigateToMapCommand,
                        },
                        typeof(Views.Cells.SMUltimoMarcajePersonaCell));
                    seccionUltimoMarcaje.Add(ultimoMarcajeCell);
                }

                if (Persona.UltimoMarcaje != null)
                {
                    secciones.Add(new ItemGroupViewModel(Textos.ULTIMO_MARCAJE, seccionUltimoMarcaje));
                }
            }

            // Mobiles, company phones and emails are built the same way: one row per entry, or a
            // single blank row when the list is null or empty. Each row carries the command that
            // acts on its SecondaryLabel.
            var phonesCells = new List<ItemViewModel<SMLinearTextCellModel>>();

            if (Persona.TelefonosMovil != null && Persona.TelefonosMovil.Any())
            {
                foreach (var telefonoMovil in Persona.TelefonosMovil)
                {
                    var movilCell = new ItemViewModel<SMLinearTextCellModel>(
                        Textos.MOVIL,
                        new SMLinearTextCellModel(TELEFONO_MOVIL_IDENTIFICADOR)
                        {
                            MainLabel = Textos.MOVIL,
                            SecondaryLabel = telefonoMovil,
                            ClickCommand = this.MakeCallCommand,
                        },
                        typeof(Views.Cells.SMLinearTextCell));

                    phonesCells.Add(movilCell);
                }
            }
            else
            {
                var movilCell = new ItemViewModel<SMLinearTextCellModel>(
                    Textos.MOVIL,
                    new SMLinearTextCellModel(TELEFONO_MOVIL_IDENTIFICADOR)
                    {
                        MainLabel = Textos.MOVIL,
                        SecondaryLabel = string.Empty,
                        ClickCommand = this.MakeCallCommand,
                    },
                    typeof(Views.Cells.SMLinearTextCell));

                phonesCells.Add(movilCell);
            }

            var phonesEmpresaCell = new List<ItemViewModel<SMLinearTextCellModel>>();

            if (Persona.TelefonosEmpresa != null && Persona.TelefonosEmpresa.Any())
            {
                foreach (var telefonoEmpresa in Persona.TelefonosEmpresa)
                {
                    var smTelefonoEmpresaModel = new SMLinearTextCellModel(TELEFONO_EMPRESA_IDENTIFICADOR)
                    {
                        MainLabel = Textos.TELEFONO_EMPRESA,
                        SecondaryLabel = telefonoEmpresa,
                        ClickCommand = this.MakeCallCommand,
                    };

                    var movilEmpresaCell = new ItemViewModel<SMLinearTextCellModel>(
                        Textos.TELEFONO_EMPRESA,
                        smTelefonoEmpresaModel,
                        typeof(Views.Cells.SMLinearTextCell));

                    phonesEmpresaCell.Add(movilEmpresaCell);
                }
            }
            else
            {
                var smTelefonoEmpresaModel = new SMLinearTextCellModel(TELEFONO_EMPRESA_IDENTIFICADOR)
                {
                    MainLabel = Textos.TELEFONO_EMPRESA,
                    SecondaryLabel = string.Empty,
                    ClickCommand = this.MakeCallCommand,
                };

                var movilEmpresaCell = new ItemViewModel<SMLinearTextCellModel>(
                    Textos.TELEFONO_EMPRESA,
                    smTelefonoEmpresaModel,
                    typeof(Views.Cells.SMLinearTextCell));

                phonesEmpresaCell.Add(movilEmpresaCell);
            }

            var mailCell = new List<ItemViewModel<SMLinearTextCellModel>>();
            if (Persona.Emails != null && Persona.Emails.Any())
            {
                foreach (var email in Persona.Emails)
                {
                    var emailCell = new ItemViewModel<SMLinearTextCellModel>(
                        Textos.EMAIL,
                        new SMLinearTextCellModel(EMAIL_IDENTIFICADOR)
                        {
                            MainLabel = Textos.MAIL,
                            SecondaryLabel = email,
                            ClickCommand = this.SendEmailCommand,
                        },
                        typeof(Views.Cells.SMLinearTextCell));

                    mailCell.Add(emailCell);
                }
            }
            else
            {
                var emailCell = new ItemViewModel<SMLinearTextCellModel>(
                    Textos.EMAIL,
                    new SMLinearTextCellModel(EMAIL_IDENTIFICADOR)
                    {
                        MainLabel = Textos.MAIL,
                        SecondaryLabel = string.Empty,
                        ClickCommand = this.SendEmailCommand,
                    },
                    typeof(Views.Cells.SMLinearTextCell));
                mailCell.Add(emailCell);
            }

            var seccionContacto = new List<IItemViewModel>();

            // Emails are listed before mobiles and company phones.
            seccionContacto.AddRange(mailCell);
            seccionContacto.AddRange(phonesCells);
            seccionContacto.AddRange(phonesEmpresaCell);

            secciones.Add(new ItemGroupViewModel(Textos.CONTACTO, seccionContacto));

            // The whole grouped table is replaced, under the marking options title.
            Options = new ItemGroupsViewModel(TMSettings.Textos.OPCIONES_MARCAJE) { Groups = secciones, };
        }

        private async Task NavigateToComentarioPage()
        {
            // A null or empty comment opens nothing.
            if (!String.IsNullOrEmpty(this.Persona.Comentario))
            {
                // Set before leaving this page, as NavigateToMap also does before pushing the map.
                this.SkipNextBaseDataUpdateOnResume = true;

                await this.Navigator.PushAsync<ComentarioPageVM>(vm =>
                {
                    // The initializer passes the comment text into the new ComentarioPageVM.
                    vm.Comentario = this.Persona.Comentario;
                });
            }
        }

        private void GetCultureUsuarioConectado()
        {
            // A user who is not connected gets Spanish formatting. An IDIOMA that is not a valid
            // culture name makes the CultureInfo constructor throw, and with it this page's
            // constructor.
            _cultura = UsuarioSettings.CONECTADO ? new CultureInfo(UsuarioSettings.IDIOMA) : new CultureInfo("ES");
        }

        private async Task NavigateToMap()
        {
            var marcaje = Persona.UltimoMarcaje;

            // All of these must hold: the punch exists, is geolocated, and has both coordinates
            // non-null and non-zero. Otherwise the tap does nothing.
            if (marcaje != null && marcaje.MarcajeGeolocalizado && marcaje.Latitud != null && (double)marcaje.Latitud != 0 && marcaje.Longitud != null && (double)marcaje.Longitud != 0)
            {
                this.SkipNextBaseDataUpdateOnResume = true;

                // The radius in meters is the precision plus a 200 m margin: a precision of 35
                // gives 235, and a null precision gives 200.
                var tamaño = (marcaje.Precision == null ? 0 : (double)marcaje.Precision) + 200;
                var position = new Xamarin.Forms.Maps.Position((double)marcaje.Latitud,
                    (double)marcaje.Longitud);
                var region = Xamarin.Forms.Maps.MapSpan.FromCenterAndRadius(position,
                    Xamarin.Forms.Maps.Distance.FromMeters(tamaño));

                // A single pin marks the punch position, labeled with the last punch text.
                var pins = new List<FenveRix.Controls.PinPosition>()
                {
                    new FenveRix.Controls.PinPosition((double)marcaje.Latitud, (double)marcaje.Longitud, TMSettings.Textos.ULTIMO_MARCAJE)
                };

                // The region and pins are handed to MapaPageVM through the initializer, as is done
                // for the comment page.
                await this.Navigator.PushAsync<MapaPageVM>(vm =>
                {
                    vm.Region = region;
                    vm.Pins = pins;
                });
            }
        }
        #endregion
    }
}
