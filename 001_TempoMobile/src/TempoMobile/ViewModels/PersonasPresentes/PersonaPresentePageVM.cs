/*
 * Backs a detail page for one present person. When the page appears it sets the title, fetches the
 * person's full details from the people service, and builds a grouped table of rows. The groups
 * are last punch, contact data and contact person. The caller must set PersonaPresente before the
 * page appears, because LoadPersona and InitializeTable both read it and InitializeTable
 * dereferences it without a null check. LoadPersona writes the fetched fields into that same
 * instance, and InitializeTable then reads them back. The three commands are attached to the table
 * cells as their click commands: calling a phone, composing an email, and opening a map on the
 * last geolocated punch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using AutoMapper;
using Autofac;
using FenveRix.Bootstrapping;
using FenveRix.Behaviors;
using FenveRix.Messaging;
using TempoMobile.Core;
using TempoMobile.Core.Services.Interfaces;
using TempoMobile.ViewModels.Base;
using TempoMobile.Models.PersonasPresentes;
using TempoMobile.Helpers;
using TempoMobile.Models;
using System.Globalization;
using TempoMobile.WebClient.PCL.Enumerations;
using TempoMobile.Core.WebApiHelpers;
using Xamarin.Forms.Maps;
using FenveRix.Controls;

namespace TempoMobile.ViewModels.PersonasPresentes
{
    public class PersonaPresentePageVM: TMBaseViewModel
    {
        /// <summary>
        /// Row identifiers passed to each cell model's constructor, tagging the row with the kind
        /// of data it shows.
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
        public const string PERSONA_CONTACTO_TELEFONO_MOVIL_IDENTIFICADOR = "PersonaContactoTelefonoPersonal";

        private const int ID_CAMPO_NO_SELECCIONADO = -1;

        /// <summary>
        /// The same instance is kept for the page's lifetime, so its Id and TipoPersona survive the
        /// reload while its detail fields are overwritten.
        /// </summary>
        private PersonaPresenteDetalle _person;
        public PersonaPresenteDetalle PersonaPresente
        {
            get { return _person; }
            set { SetProperty(ref _person, value, "PersonaPresente"); }
        }

        private ItemGroupsViewModel _options;
        /// <summary>
        /// Replaced as a whole on every appearance; the view rebinds through the SetProperty
        /// notification.
        /// </summary>
        public ItemGroupsViewModel Options
        {
            get { return _options; }
            set { SetProperty(ref _options, value, "Options"); }
        }

        /// <summary>
        /// Both services are resolved from the bootstrapper container in the constructor, before
        /// the commands that use them are created.
        /// </summary>
        private IMessagingService _messagingService;
        private IPersonasPresentesService _personasPresentesService;

        /// <summary>
        /// Each cell receives one of these as its ClickCommand and passes its own cell model as the
        /// command parameter.
        /// </summary>
        public ICommand MakeCallCommand { get; private set; }
        public ICommand SendEmailCommand { get; private set; }
        public ICommand NavigateToMapCommand { get; private set; }

        /// <summary>
        /// Chosen once at construction from the connected user's language, falling back to "ES"
        /// when no user is connected.
        /// </summary>
        private CultureInfo _cultura;

        private string _ultimoMarcajeString;
        /// <summary>
        /// Only updated after a successful load, so a failed reload leaves the previous text in
        /// place.
        /// </summary>
        public string UltimoMarcajeString
        {
            get { return _ultimoMarcajeString; }
            set { SetProperty(ref _ultimoMarcajeString, value, "UltimoMarcajeString"); }
        }

        public PersonaPresentePageVM() 
            : base()
        {
			// The culture and services are set up before the commands, because the command lambdas
			// call methods that use the services.
			GetCultureUsuarioConectado();
            _personasPresentesService = Bootstrapper.Container.Resolve<IPersonasPresentesService>();
            _messagingService = Bootstrapper.Container.Resolve<IMessagingService>();
            // Reads the number from whichever cell type sent the tap: SecondaryLabel for a plain
            // text row, Telefono for a contact person row. Any other parameter type, or an empty
            // or null number, ends with no call, so tapping an empty placeholder row does nothing.
            MakeCallCommand = new Xamarin.Forms.Command<object>(
                (obj) => 
                {
                    if (obj != null) 
                    {
                        var tlf = string.Empty;
                        if (obj is SMLinearTextCellModel) 
                        {
                            tlf = ((SMLinearTextCellModel)obj).SecondaryLabel;
                        } else if (obj is SMPersonaContactoCellModel) 
                        {
                            tlf = ((SMPersonaContactoCellModel)obj).Telefono;
                        }
                        if (!string.IsNullOrEmpty(tlf)) 
                        {
                            MakeCall (tlf);
                        }

                    }
                });
            
            // Only plain text rows can trigger an email; the address comes from SecondaryLabel,
            // and placeholder rows with an empty label are ignored.
            SendEmailCommand = new Xamarin.Forms.Command<object> (
                (obj) => 
                {
                    if (obj != null && obj is SMLinearTextCellModel) 
                    {
                        var email = ((SMLinearTextCellModel)obj).SecondaryLabel;
                        if (!string.IsNullOrEmpty (email)) 
                        {
                            SendEmailAsync(email);
                        }

                    }
                });

            // Only wraps NavigateToMap, which does nothing unless the last punch has usable
            // coordinates.
            NavigateToMapCommand = new Xamarin.Forms.Command(async () => 
            {
                await NavigateToMap();
            });

        }

        /// <summary>
        /// The order matters: the title is set first, then the load is awaited so the detail fields
        /// are filled, and only then is the table built from them. If the load fails, the table is
        /// built from whatever PersonaPresente already held.
        /// </summary>
        public override async Task OnAppearingAsync()
        {
            await base.OnAppearingAsync();
            EstablecerTextosDeLaPantalla();
            await LoadPersona();
            InitializeTable();
        }
		
        public override async Task OnDisappearingAsync()
        {
            await base.OnDisappearingAsync();
        }
        
        /// <summary>
        /// On resume only the title is refreshed; the person's data is not fetched again.
        /// </summary>
        protected override async Task OnResumeActionsAsync()
        {
            await Task.Delay(0); // Only to inform of asynchronism to compiler
            EstablecerTextosDeLaPantalla();
        }

        private void EstablecerTextosDeLaPantalla()
        {
            Title = TMSettings.Textos.CONTACTO;
        }

        /// <summary>
        /// Runs only when a person with a positive Id is set. On success, the service result is
        /// mapped to a PersonaPresenteDetalle, and six of its fields are copied onto the existing
        /// PersonaPresente instead of replacing the object. On failure, an unauthorized error shows
        /// no alert here, and any other error shows a "no server connection" alert.
        /// </summary>
        private async Task LoadPersona()
        {
            if (PersonaPresente != null && PersonaPresente.Id > 0)
            {
                // The request carries the connected user's ID together with the person's Id and
                // type.
                var usuarioConectado = TMSettings.UsuarioSettings.ID;
                var response = await WebClientCaller.ExecuteAction(() => _personasPresentesService.GetPersona(usuarioConectado, PersonaPresente.Id, PersonaPresente.TipoPersona));
                if (response.Success)
                {
                    // Mapping the result into the same model type gives a detalle object whose
                    // fields can be copied one by one.
                    var personaCompletada = Mapper.Map<PersonaPresenteDetalle>(response.Result);                   
                    PersonaPresente.Departamento = personaCompletada.Departamento;
                    PersonaPresente.Emails = personaCompletada.Emails;
                    PersonaPresente.TelefonosMovil = personaCompletada.TelefonosMovil;
                    PersonaPresente.TelefonosEmpresa = personaCompletada.TelefonosEmpresa;
                    PersonaPresente.UltimoMarcaje = personaCompletada.UltimoMarcaje;
                    PersonaPresente.PersonasDeContacto = personaCompletada.PersonasDeContacto;

                    // Preparacion de los datos en string
                    UltimoMarcajeString = PersonaPresente.UltimoMarcajeString;
                } 
                else if (!response.WebApiException.IsUnauthorized)
                {
                    var alertConfig = new AlertConfig()
                    {
                        Message = TMSettings.Textos.SIN_CONEXION_SERVIDOR,
                        Title = TMSettings.Textos.ERROR,
                        OkText = TMSettings.Textos.ACEPTAR
                    };
                    base.ShowAlert(alertConfig);
                }  
            }
        }

        private void MakeCall(string tlf) 
        {
            _messagingService.MakeCall(tlf);
        }

        private async Task SendEmailAsync(string email) 
        {
            await _messagingService.SendEmailAsync(email);
        }

        /// <summary>
        /// Builds up to three groups in this order. The last punch group appears only when
        /// UltimoMarcaje is set. The contact group is always added. The contact person group
        /// appears only when contact persons exist. The email, mobile and company phone lists must
        /// be non-null, because Any() is called on them directly. Each list contributes at least
        /// one row: when a list is empty, a placeholder row with an empty SecondaryLabel stands in.
        /// For example, 2 emails, 0 mobiles and 1 company phone give a contact group of 4 rows: two
        /// email rows, one empty mobile row and one company row.
        /// </summary>
        private void InitializeTable() 
        {
            var groups = new List<ItemGroupViewModel>();
            
            var ultimoMarcaje = new List<IItemViewModel>();
            if (PersonaPresente.UltimoMarcaje != null) 
            {
                // A person of type Persona gets the richer cell with incidence and task labels.
                // Every other TipoPersona gets a cell showing only the detail and terminal.
                if (PersonaPresente.TipoPersona == eTipoPersona.Persona) 
                {
                    var ultimoMarcajeItem = new ItemViewModel<SMUltimoMarcajeCellPersonaModel> (TMSettings.Textos.ULTIMO_MARCAJE,
                        new SMUltimoMarcajeCellPersonaModel (ULTIMO_MARCAJE_IDENTIFICADOR) 
                        {
                            MainLabel = PersonaPresente.UltimoMarcaje.Detalle,
                            ImageGeoVisibility = PersonaPresente.UltimoMarcaje.MarcajeGeolocalizado,
                            TerminalMainLabel = TMSettings.Textos.TERMINAL,
                            TerminalSecondaryLabel = PersonaPresente.UltimoMarcaje.Terminal,
                            IncidenciaMainLabel = TMSettings.Textos.INCIDENCIA,
                            IncidenciaSecondaryLabel = PersonaPresente.UltimoMarcaje.Incidencia,
                            TareaMainLabel = TMSettings.Textos.TAREA,
                            TareaSecondaryLabel = PersonaPresente.UltimoMarcaje.Tarea,
                            ClickCommand = NavigateToMapCommand
                        },
                        typeof(Views.Cells.SMUltimoMarcajePersonaCell));
                    ultimoMarcaje.Add(ultimoMarcajeItem);
                } else 
                {
                    var ultimoMarcajeItem = new ItemViewModel<SMUltimoMarcajeVisitaExternoCellModel> (TMSettings.Textos.ULTIMO_MARCAJE,
                        new SMUltimoMarcajeVisitaExternoCellModel (ULTIMO_MARCAJE_IDENTIFICADOR) 
                        {
                            MainLabel = PersonaPresente.UltimoMarcaje.Detalle,
                            ImageGeoVisibility = PersonaPresente.UltimoMarcaje.MarcajeGeolocalizado,
                            TerminalMainLabel = TMSettings.Textos.TERMINAL,
                            TerminalSecondaryLabel = PersonaPresente.UltimoMarcaje.Terminal,
                            ClickCommand = NavigateToMapCommand
                        },
                        typeof(Views.Cells.SMUltimoMarcajeVisitaExternoCell));
                    ultimoMarcaje.Add(ultimoMarcajeItem);
                }
            }
            
            // Uses the same condition as above, so this group is added exactly when its single row
            // was created.
            if (PersonaPresente.UltimoMarcaje != null) 
            {
                groups.Add(new ItemGroupViewModel(TMSettings.Textos.ULTIMO_MARCAJE, ultimoMarcaje));
            }
            
            var telefonosMovil = new List<ItemViewModel<SMLinearTextCellModel>> ();
            // One row per mobile number, each tappable to call that number.
            if (PersonaPresente.TelefonosMovil.Any())
            {
                foreach (var tlf in PersonaPresente.TelefonosMovil)
                {
                    var tlfMovilItem = new ItemViewModel<SMLinearTextCellModel> (TMSettings.Textos.MOVIL,
                        new SMLinearTextCellModel (TELEFONO_MOVIL_IDENTIFICADOR) 
                        {
                            MainLabel = TMSettings.Textos.MOVIL,
                            SecondaryLabel = tlf,
                            ClickCommand = MakeCallCommand
                        },
                        typeof(Views.Cells.SMLinearTextCell));
                    telefonosMovil.Add(tlfMovilItem);         
                }            
            } else 
            {
                var tlfMovilItem = new ItemViewModel<SMLinearTextCellModel> (TMSettings.Textos.MOVIL,
                    new SMLinearTextCellModel (TELEFONO_MOVIL_IDENTIFICADOR) 
                    {
                        MainLabel = TMSettings.Textos.MOVIL,
                        SecondaryLabel = string.Empty,
                        ClickCommand = MakeCallCommand
                    },
                    typeof(Views.Cells.SMLinearTextCell));
                telefonosMovil.Add(tlfMovilItem);
            }
            
            var telefonosEmpresa = new List<ItemViewModel<SMLinearTextCellModel>> ();
            // Company phones follow the same pattern as the mobiles, including the empty
            // placeholder row.
            if (PersonaPresente.TelefonosEmpresa.Any())
            {
                foreach(var tlf in PersonaPresente.TelefonosEmpresa) 
                {
                    var tlfEmpresaItem = new ItemViewModel<SMLinearTextCellModel> (TMSettings.Textos.TELEFONO_EMPRESA,
                        new SMLinearTextCellModel (TELEFONO_EMPRESA_IDENTIFICADOR) 
                        {
                            MainLabel = TMSettings.Textos.TELEFONO_EMPRESA,
                            SecondaryLabel = tlf,
                            ClickCommand = MakeCallCommand
                        },
                        typeof(Views.Cells.SMLinearTextCell));
                    telefonosEmpresa.Add(tlfEmpresaItem);
                }
            } else 
            {
                var tlfEmpresaItem = new ItemViewModel<SMLinearTextCellModel> (TMSettings.Textos.TELEFONO_EMPRESA,
                    new SMLinearTextCellModel (TELEFONO_EMPRESA_IDENTIFICADOR) 
                    {
                        MainLabel = TMSettings.Textos.TELEFONO_EMPRESA,
                        SecondaryLabel = string.Empty,
                        ClickCommand = MakeCallCommand
                    },
                    typeof(Views.Cells.SMLinearTextCell));
                telefonosEmpresa.Add(tlfEmpresaItem);
            }
            
            var emails = new List<ItemViewModel<SMLinearTextCellModel>> ();
            // Email rows use SendEmailCommand instead of MakeCallCommand, so tapping one opens an
            // email rather than a call.
            if (PersonaPresente.Emails.Any())
            {
                foreach(var email in PersonaPresente.Emails) 
                {
                    var emailsItem = new ItemViewModel<SMLinearTextCellModel> (TMSettings.Textos.EMAIL,
                        new SMLinearTextCellModel (EMAIL_IDENTIFICADOR) 
                        {
                            MainLabel = TMSettings.Textos.MAIL,
                            SecondaryLabel = email,
                            ClickCommand = SendEmailCommand
                        },
                        typeof(Views.Cells.SMLinearTextCell));
                    emails.Add(emailsItem);
                }
            } else 
            {
                var emailsItem = new ItemViewModel<SMLinearTextCellModel> (TMSettings.Textos.EMAIL,
                    new SMLinearTextCellModel (EMAIL_IDENTIFICADOR) 
                    {
                        MainLabel = TMSettings.Textos.MAIL,
                        SecondaryLabel = string.Empty,
                        ClickCommand = SendEmailCommand
                    },
                    typeof(Views.Cells.SMLinearTextCell));
                emails.Add(emailsItem);
            }            

            var personaContactoMovil = new List<IItemViewModel>();
            if (PersonaPresente.PersonasDeContacto != null && PersonaPresente.PersonasDeContacto.Any())
            {
                // Only the first contact person is shown, and only that person's first mobile
                // number. That person's TelefonosMovil must be non-null. If it is empty, Telefono
                // is null and tapping the row places no call.
                var personaContacto = PersonaPresente.PersonasDeContacto.FirstOrDefault();            
                var tlfMovilPersonaContactoItem = new ItemViewModel<SMPersonaContactoCellModel> (TMSettings.Textos.MOVIL,
                    new SMPersonaContactoCellModel (PERSONA_CONTACTO_TELEFONO_MOVIL_IDENTIFICADOR) 
                    {
                        NombreCompleto = PersonasHelper.GetNombreCompleto(personaContacto.Nombre, personaContacto.Apellidos),
                        Telefono = personaContacto.TelefonosMovil.FirstOrDefault(),
                        ClickCommand = MakeCallCommand
                    },
                    typeof(Views.Cells.SMPersonaContactoCell));
                personaContactoMovil.Add(tlfMovilPersonaContactoItem);
            } else 
            {
                var tlfMovilPersonaContactoItem = new ItemViewModel<SMLinearTextCellModel> (string.Empty,
                    new SMLinearTextCellModel (TELEFONO_MOVIL_IDENTIFICADOR) 
                    {
                        MainLabel = string.Empty,
                        SecondaryLabel = string.Empty,
                        ClickCommand = MakeCallCommand
                    },
                    typeof(Views.Cells.SMLinearTextCell));
                personaContactoMovil.Add(tlfMovilPersonaContactoItem);
            }
            
            // Rows are listed as emails first, then mobiles, then company phones, regardless of
            // the order the lists were built in.
            var contacto = new List<IItemViewModel>();
            contacto.AddRange(emails);
            contacto.AddRange(telefonosMovil);
            contacto.AddRange(telefonosEmpresa);
            
            groups.Add(new ItemGroupViewModel (TMSettings.Textos.CONTACTO, contacto));
            
            if (PersonaPresente.PersonasDeContacto != null && PersonaPresente.PersonasDeContacto.Any())
            {
                groups.Add(new ItemGroupViewModel ("Persona de contacto", personaContactoMovil));
            }
            
            // Assigning a new ItemGroupsViewModel raises the change notification, so the view
            // redraws the table after every load.
            Options = new ItemGroupsViewModel (TMSettings.Textos.OPCIONES_MARCAJE) 
            {
                Groups = groups
            };
        }

        /// <summary>
        /// The culture name comes from the user settings, and an unrecognised name would make the
        /// CultureInfo constructor throw.
        /// </summary>
        private void GetCultureUsuarioConectado() 
        {
            _cultura = TMSettings.UsuarioSettings.CONECTADO ? new CultureInfo(TMSettings.UsuarioSettings.IDIOMA) : new CultureInfo("ES");
        }

        /// <summary>
        /// Opens the map only when the last punch is flagged as geolocated and both latitude and
        /// longitude are present and non-zero. Otherwise the tap does nothing.
        /// </summary>
        private async Task NavigateToMap() 
        {
            var ultimoMarcaje = PersonaPresente.UltimoMarcaje;
            if (ultimoMarcaje != null && ultimoMarcaje.MarcajeGeolocalizado && ultimoMarcaje.Latitud != null && ultimoMarcaje.Latitud != 0 && ultimoMarcaje.Longitud != null && ultimoMarcaje.Longitud != 0) 
            {
                // Set before the map page is pushed, so the flag is already in place when this
                // page resumes after the map closes.
                this.SkipNextBaseDataUpdateOnResume = true;

                Position marcajePosition = new Position (ultimoMarcaje.Latitud.Value, ultimoMarcaje.Longitud.Value);                 
                // The map radius is the punch's precision plus 200 metres. A precision of 50 gives
                // a 250 m radius, and a missing precision gives 200 m.
                int precision = ultimoMarcaje.Precision.HasValue ? ultimoMarcaje.Precision.Value + 200 : 200;
                var regionMarcaje = MapSpan.FromCenterAndRadius (marcajePosition, Distance.FromMeters (precision));                                   
                var pins = new List<PinPosition>();
                // A single pin marks the punch location, labelled with the last punch text.
                pins.Add(new PinPosition(ultimoMarcaje.Latitud.Value, ultimoMarcaje.Longitud.Value, TMSettings.Textos.ULTIMO_MARCAJE));

                // The initializer sets the region and pins on the new MapaPageVM as part of the
                // push.
                await Navigator.PushAsync<MapaPageVM>(vm => {
                    vm.Region = regionMarcaje;
                    vm.Pins = pins;
                });
            }
        }
    }
}
