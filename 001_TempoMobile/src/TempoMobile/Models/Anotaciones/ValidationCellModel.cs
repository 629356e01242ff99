/*
 * Holds the bindable state of one annotation row in a validation list. The constructor fixes
 * identity, type and state, and derives the pending flags, status icon and delete permission
 * through SetEstadoPendiente and CheckCanDelete. The setters for dates, hours, direction and
 * counter value each rebuild FechaAnnotation, and the name setters rebuild CompleteName. User
 * actions do not act on the item directly: the commands publish MessagingCenter messages with the
 * item as sender, and approval, denial, selection and deletion are left to whoever subscribes.
 * AnnotationIdentifier carries just an item's Id and Type.
 */
using System;
using System.Linq;
using System.Windows.Input;

using Xamarin.Forms;

using TempoMobile.Core;

using TempoMobile.Helpers;

using TempoMobile.WebClient.PCL.Models;
using TempoMobile.WebClient.PCL.Enumerations;

using FenveRix.ViewModels;
using FenveRix.Extensions;

namespace TempoMobile.Models.Anotaciones
{
	public class ValidationCellModel : BindableModel
    {
        #region Variables
        private int _id;
        /// <summary>
        /// Assigned in the constructor; it sends "DeleteAnnotation" with this item as sender.
        /// </summary>
        public ICommand DeleteCommand { get; set; }
        public int Id
        {
            get { return _id; }
        }

        private int _aplicacion;
        public int Aplicacion
        {
            get { return _aplicacion; }
        }

        /// <summary>
        /// Only SetEstadoPendiente reads this, and a value of 1 keeps an approved annotation
        /// counted as pending.
        /// </summary>
        private int? Justificado { get; }

        private bool _pendiente;
        public bool Pendiente
        {
            get { return _pendiente; }
            set { SetProperty(ref _pendiente, value); }
        }

        private bool _pendienteValidar;
        public bool PendienteValidar
        {
            get { return _pendienteValidar; }
            set { SetProperty(ref _pendienteValidar, value); }
        }

        private eTipoAnotacion _type;
        public eTipoAnotacion Type
        {
            get { return _type; }
        }

        private string _concepto;
        public string Concepto
        {
            get { return _concepto; }
            set { SetProperty(ref _concepto, value); }
        }

        private string _fechaAnnotation;
        public string FechaAnnotation
        {
            get { return _fechaAnnotation; }
            set { SetProperty(ref _fechaAnnotation, value); }
        }

        private string _fechaSolicitud;
        public string FechaSolicitud
        {
            get { return _fechaSolicitud; }
            set { SetProperty(ref _fechaSolicitud, value); }
        }

        private SentidosDePaso _sentidoPaso;
        public SentidosDePaso SentidoPaso
        {
            get { return _sentidoPaso; }
            set
            {
                SetProperty(ref _sentidoPaso, value);
                // Every setter that feeds the date text calls SetFechaAnnotationText, so the text
                // tracks the latest assignment. It stays unset until one of these setters runs,
                // and it depends on Type, which the constructor fixes first.
                SetFechaAnnotationText();
            }
        }

        private string _valorContador;
        public string ValorContador
        {
            get { return _valorContador; }
            set
            {
                SetProperty(ref _valorContador, value);
                SetFechaAnnotationText();
            }
        }

        private Color _conceptoColor;
        public Color ConceptoColor
        {
            get { return _conceptoColor; }
            set { SetProperty(ref _conceptoColor, value); }
        }

        private ImageSource _source;
        public ImageSource Source
        {
            get { return _source; }
            set { SetProperty(ref _source, value); }
        }

        private DateTime _initialDate;
        public DateTime InitialDate
        {
            get { return _initialDate; }
            set
            {
                SetProperty(ref _initialDate, value);
                SetFechaAnnotationText();
            }
        }

        private DateTime? _finalDate;
        public DateTime? FinalDate
        {
            get { return _finalDate; }
            set
            {
                SetProperty(ref _finalDate, value);
                SetFechaAnnotationText();
            }
        }

        private int _initialHour;
        public int InitialHour
        {
            get { return _initialHour; }
            set
            {
                SetProperty(ref _initialHour, value);
                SetFechaAnnotationText();
            }
        }

        private int _finalHour;
        public int FinalHour
        {
            get { return _finalHour; }
            set
            {
                SetProperty(ref _finalHour, value);
                SetFechaAnnotationText();
            }
        }

        private string nombre;
        public string Nombre
        {
            get { return nombre; }
            // Both name setters recompute CompleteName, so assigning them in either order gives
            // the same final result.
            set { SetProperty(ref nombre, value); SetCompleteName(); }
        }

        private string apellidos;
        public string Apellidos
        {
            get { return apellidos; }
            set { SetProperty(ref apellidos, value); SetCompleteName(); }
        }

        private string completeName;
        public string CompleteName
        {
            get { return completeName; }
            set { SetProperty(ref completeName, value); }
        }

        private bool isPendienteEliminado;
        public bool IsPendienteEliminado
        {
            get { return isPendienteEliminado; }
            set { SetProperty(ref isPendienteEliminado, value); }
        }

        private bool masiveMode = false;
        public bool MassiveModeVisible
        {
            get { return masiveMode; }
            set { SetProperty(ref masiveMode, value); }
        }

        private bool selectedToValidate;
        public bool SelectedToValidate
        {
            get { return selectedToValidate; }
            // Each change swaps CheckedIcon between the checked and unchecked resource images.
            set { SetProperty(ref selectedToValidate, value); CheckedIcon = value ? ImageSource.FromResource("checked") : ImageSource.FromResource("unchecked"); }
        }

        public ImageSource checkedIcon;
        public ImageSource CheckedIcon
        {
            get { return checkedIcon; }
            set { SetProperty(ref checkedIcon, value); }
        }

        public string errorMessage;
        public string ErrorMessage
        {
            get { return errorMessage; }
            // A null or empty message sets the highlight to transparent, and any text gives
            // OutColor at a tenth of its alpha. Until a message is set, ErrorColor holds the
            // background color that the constructor assigns.
            set { SetProperty(ref errorMessage, value); ErrorColor = string.IsNullOrEmpty(value) ? Color.Transparent : TempoMobile.Styles.Colors.OutColor.MultiplyAlpha(0.1); }
        }

        public Color errorColor;
        public Color ErrorColor
        {
            get { return errorColor; }
            set { SetProperty(ref errorColor, value); }
        }
        #endregion

        /// <summary>
        /// Current state id. SetEstadoPendiente keeps it up to date, and CheckCanDelete tests it
        /// against the deletable states.
        /// </summary>
        public int _estado;

        /// <summary>
        /// Delete flag passed to the constructor; null makes CanDelete false regardless of the
        /// other conditions.
        /// </summary>
        private bool? _canDelete;

        private bool canDelete;
        public bool CanDelete
        {
            get { return canDelete; }
            set { SetProperty(ref canDelete, value); }
        }

        #region Commands
        public Command onApprovalCommand;
        public Command OnApprovalCommand
        {
            // Each command is built on first read and then reused; subscribers tell the actions
            // apart by the message string.
            get { return onApprovalCommand ?? (onApprovalCommand = new Command(() => { MessagingCenter.Send(this, "Approve"); })); }
        }

        public Command onDenialCommand;
        public Command OnDenialCommand
        {
            get { return onDenialCommand ?? (onDenialCommand = new Command(() => { MessagingCenter.Send(this, "Deny"); })); }
        }

        public Command anotToMassiveValidationCommand;
        public Command AnotToMassiveValidationCommand
        {
            // Toggles SelectedToValidate, whose setter also swaps CheckedIcon.
            get { return anotToMassiveValidationCommand ?? (anotToMassiveValidationCommand = new Command(() => { SelectedToValidate = !SelectedToValidate; })); }
        }

        private Command selectedItemCommand;
        public Command SelectedItemCommand
        {
            get { return selectedItemCommand ?? (selectedItemCommand = new Command(() => { MessagingCenter.Send(this, "SelectedItem"); })); }
        }
        #endregion

        /// <summary>
        /// Set only from within the assembly.
        /// </summary>
        public int UsuarioId { get; internal set; }

        #region Constructor
        /// <summary>
        /// Order matters: _id, _type, _estado and _canDelete must be set before CheckCanDelete
        /// reads them. Justificado must be set before SetEstadoPendiente, which also sets Source
        /// and calls CheckCanDelete again.
        /// </summary>
        public ValidationCellModel(int id, int aplicacion, eTipoAnotacion tipoAnotacion, int estado, int? justificado, bool? canDelete)
        {
            _id = id;
            _aplicacion = aplicacion;
            _type = tipoAnotacion;
            _estado = estado;
            _canDelete = canDelete;
            CheckCanDelete();

            Justificado = justificado;

            ErrorColor = ColorExtensions.BackGroundColor();
            // Starts unchecked to match SelectedToValidate's default of false.
            CheckedIcon = ImageSource.FromResource("unchecked");
            SetEstadoPendiente(estado, true);

            DeleteCommand = new Command(() =>
            {
                MessagingCenter.Send(this, "DeleteAnnotation");
            });
        }
        #endregion

        #region Methods

        /// <summary>
        /// Compares only Id and ignores Type. Both arguments must be ValidationCellModel instances,
        /// because for anything else the as cast returns null and reading Id then throws.
        /// </summary>
        public bool Equals(object x, object y)
        {
            ValidationCellModel anot1 = x as ValidationCellModel;
            ValidationCellModel anot2 = y as ValidationCellModel;

            return anot1.Id == anot2.Id;
        }

        public int GetHashCode(object obj)
        {
            return obj.GetHashCode();
        }

        /// <summary>
        /// CanDelete needs all four conditions: a true constructor flag, the
        /// CONSULTA_VALIDACIONES_BORRAR_ANOTACIONES permission, a type other than Movimiento, and a
        /// current state among EstadosEliminables.
        /// </summary>
        public void CheckCanDelete()
        {
            if (_canDelete != null)
            {
                bool canDelete = _canDelete.Value;
                eTipoAnotacion type = Type;

                CanDelete = canDelete && TMSettings.PermisosSettings.CONSULTA_VALIDACIONES_BORRAR_ANOTACIONES && type != eTipoAnotacion.Movimiento && EstadoAnotacionETempo.EstadosEliminables.Ids().Contains(_estado);

                return;
            }

            CanDelete = false;
        }

        /// <summary>
        /// Stores the state and derives Pendiente, PendienteValidar and IsPendienteEliminado.
        /// Denegado and Eliminado are never Pendiente; any other state is Pendiente when it is in
        /// EstadosPendientes, or when it is Aprobado with Justificado equal to 1. PendienteValidar
        /// reflects only membership in EstadosPendientes.
        /// </summary>
        public void SetEstadoPendiente(int nuevoEstado, bool pendienteConJustificado = true)
        {
            _estado = nuevoEstado;

            if (nuevoEstado == EstadoAnotacionETempo.Denegado.Id || nuevoEstado == EstadoAnotacionETempo.Eliminado.Id)
            {
                Pendiente = false;
            }
            else
            {
                Pendiente = EstadoAnotacionETempo.EstadosPendientes.Ids().Contains(nuevoEstado) || (nuevoEstado == EstadoAnotacionETempo.Aprobado.Id && Justificado.HasValue && Justificado.Value == 1);
            }

            PendienteValidar = EstadoAnotacionETempo.EstadosPendientes.Ids().Contains(nuevoEstado);
            IsPendienteEliminado = EstadoAnotacionETempo.FromId(nuevoEstado) == EstadoAnotacionETempo.PendienteEliminado;

            // The flag picks which pending flag drives the icon. With true, an approved annotation
            // with Justificado 1 shows the Pendiente icon; with false it shows its own state's
            // icon unless that state is in EstadosPendientes.
            if (pendienteConJustificado)
                Source = Pendiente ? ImageSource.FromResource(EstadoAnotacionETempo.Pendiente.IconSource) : ImageSource.FromResource(EstadoAnotacionETempo.FromId(nuevoEstado).IconSource);
            else
                Source = PendienteValidar ? ImageSource.FromResource(EstadoAnotacionETempo.Pendiente.IconSource) : ImageSource.FromResource(EstadoAnotacionETempo.FromId(nuevoEstado).IconSource);
            // Runs again because the deletable-state test depends on the new _estado.
            CheckCanDelete();
        }

        /// <summary>
        /// Copies only Id and Type into a new AnnotationIdentifier.
        /// </summary>
        public AnnotationIdentifier GetIdentifier()
        {
            return new AnnotationIdentifier()
            {
                Id = this._id,
                Type = this.Type,
            };
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Dates use the Spanish culture's short date pattern, whatever the device culture.
        /// Movimiento shows the date, direction and time of InitialDate. IncidenciaPorHoras fills a
        /// localized template with the date span and two hh:mm times. Contador appends
        /// ValorContador, and any other type shows just the date span.
        /// </summary>
        private void SetFechaAnnotationText()
        {
            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("ES");

            if (Type == eTipoAnotacion.Movimiento)
            {
                TimeSpan horarioFichaje = new TimeSpan(InitialDate.Hour, InitialDate.Minute, InitialDate.Second);

                FechaAnnotation = string.Format("{0}, {1}  {2}", InitialDate.Date.ToString("d", culture), GetSentidoPaso(), horarioFichaje.ToString(@"hh\:mm"));
            }
            else if (Type == eTipoAnotacion.IncidenciaPorHoras)
            {
                // The span collapses to a single date when FinalDate is null or falls on the same
                // day as InitialDate.
                string fechaAnotacion = (FinalDate == null || FinalDate.Value.Date == InitialDate.Date) ? InitialDate.Date.ToString("d", culture) : string.Format("{0} - {1}", InitialDate.Date.ToString("d", culture), FinalDate.Value.Date.ToString("d", culture));
                // InitialHour and FinalHour are minutes from midnight, so 510 becomes 08:30. The
                // hh specifier shows only the hours component, so 1500 minutes prints as 01:00.
                TimeSpan horaInicio = TimeSpan.FromMinutes(InitialHour);
                TimeSpan horaFin = TimeSpan.FromMinutes(FinalHour);

                FechaAnnotation = string.Format(TMSettings.Textos.VALIDACIONES_FECHA_ANOTACION_RANGO_HORAS, fechaAnotacion, horaInicio.ToString(@"hh\:mm"), horaFin.ToString(@"hh\:mm"));
            }
            else if (Type == eTipoAnotacion.Contador)
            {
                string fechaAnotacion = (FinalDate == null || FinalDate.Value.Date == InitialDate.Date) ? InitialDate.Date.ToString("d", culture) : string.Format("{0} - {1}", InitialDate.Date.ToString("d", culture), FinalDate.Value.Date.ToString("d", culture));

                FechaAnnotation = string.Format("{0}, {1}", fechaAnotacion, ValorContador);
            }
            else
            {
                if(FinalDate == null || FinalDate.Value.Date == InitialDate.Date)
                {
                    FechaAnnotation = InitialDate.Date.ToString("d", culture);

                    return;
                }

                FechaAnnotation = string.Format("{0} - {1}", InitialDate.Date.ToString("d", culture), FinalDate.Value.Date.ToString("d", culture));

                return;
            }
        }

        /// <summary>
        /// Maps the direction to its localized label; any other SentidosDePaso value gives the
        /// empty string.
        /// </summary>
        private string GetSentidoPaso()
        {
            string sentido = string.Empty;

            switch (SentidoPaso)
            {
                case SentidosDePaso.Entrada:
                    sentido = TMSettings.Textos.ENTRADA;
                    break;

                case SentidosDePaso.Salida:
                    sentido = TMSettings.Textos.SALIDA;
                    break;

                case SentidosDePaso.Automatico:
                    sentido = TMSettings.Textos.MARCAJE;
                    break;

                case SentidosDePaso.Comedor:
                    sentido = TMSettings.Textos.COMEDOR;
                    break;
            }

            return sentido;
        }

        private void SetCompleteName()
        {
            string completeName = String.Empty;

            // The name is joined with a space only when both parts are non-empty. Otherwise
            // CompleteName is the surname alone, so a first name without a surname yields whatever
            // Apellidos holds, null or empty.
            if (!String.IsNullOrEmpty(Nombre) && !String.IsNullOrEmpty(Apellidos))
            {
                completeName = $"{Nombre} {Apellidos}";
            }
            else
            {
                completeName = Apellidos;
            }

            CompleteName = completeName;
        }
        #endregion
    }

    /// <summary>
    /// Key built by GetIdentifier, holding an annotation's Id and Type.
    /// </summary>
    public class AnnotationIdentifier
    {
        public int Id { get; set; }

        public eTipoAnotacion Type { get; set; }
    }
}
