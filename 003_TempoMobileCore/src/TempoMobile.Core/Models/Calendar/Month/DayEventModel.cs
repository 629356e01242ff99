/*
 * One calendar event on a day, whose display state follows its status. SetEstadoPendiente computes
 * Pendiente from Aplicacion, the state code and Justificado, and the Pendiente setter then updates
 * the question-mark icon and the background colour. The constructor stores identity and status,
 * computes pending, and wires DeleteCommand to broadcast the model. Update replaces id,
 * application and state, then recomputes pending. EqualEvent matches events by id, annotation type
 * and application.
 */
using System;
using System.Linq;
using System.Windows.Input;
using TempoMobile.Core.Attributes;
using TempoMobile.Core.Models.Calendar.Common;
using TempoMobile.WebClient.PCL;
using TempoMobile.WebClient.PCL.Enumerations;
using Xamarin.Forms;

namespace TempoMobile.Core.Models.Calendar.Month
{
	/// <summary>
	/// Holds a start date, an optional end date and two optional priorities; DayEventModel carries
	/// it in its Priority property.
	/// </summary>
	public class Priority
	{
		public DateTime FechaInicio { get; set; }
		public DateTime? FechaFin { get; set; }
		public int? PrioridadAnotacion { get; set; }
		public int? PrioridadConcepto { get; set; }
	}

	public class DayEventModel : BaseCalendarModel
	{
		DateTime _date;
		eEventType _type;
		string _text;
		string _shortText;
		int _initialHour;
		int _finalHour;
		Color _eventColor;
		Color _backgroundEventColor;
		/// <summary>
		/// Null means no deletion flag was given, and CanDelete then returns false.
		/// </summary>
		bool? _canDelete;
		int _estado;
		int _offsetInicio;
		int _offsetFin;
		int id;
		int aplicacion;
		Priority priority;

		public ICommand DeleteCommand { get; set; }

		public int Id => id;

		public int AplicacionOrigen { get; }
		public int Aplicacion => aplicacion;

		public eTipoAnotacion TipoAnotacion { get; }
		/// <summary>
		/// Read only by SetEstadoPendiente, where null or 1 makes a non-application-1 event
		/// pending.
		/// </summary>
		int? Justificado { get; }

		bool _pendiente;

		/// <summary>
		/// The setter refreshes Source and BackgroundEventColor even when the value is unchanged,
		/// so both always match the pending state.
		/// </summary>
		public bool Pendiente
		{
			get => _pendiente;
			set
			{
				SetProperty(ref _pendiente, value);
				SetImageSource();
				SetBackgroundEventColor();
			}
		}

		public int Estado => _estado;

		public DateTime Date => _date;

		public eEventType Type => _type;

		/// <summary>
		/// Full-day, schedule and schedule-group events show a localized label; any other type
		/// shows start and end as hh:mm on two lines. Example: InitialHour 510 and FinalHour 1020
		/// give "08:30\n17:00". Values of 1440 or more wrap, because hh shows only the hours part,
		/// so 1500 gives "01:00".
		/// </summary>
		public string TimeText
		{
			get
			{
				var timeText = string.Empty;
				if (Type == eEventType.FullDay)
				{
					timeText = TMSettings.Textos.DIA_COMPLETO;
				}
				else if (Type == eEventType.Horario)
				{
					timeText = TMSettings.Textos.HORARIO;
				}
				else if (Type == eEventType.GrupoHorario)
				{
					timeText = TMSettings.Textos.GRUPO_HORARIO;
				}
				else
				{
					var initialHour = TimeSpan.FromMinutes(InitialHour);
					var finalHour = TimeSpan.FromMinutes(FinalHour);
					timeText = $"{initialHour.ToString(@"hh\:mm")}\n{finalHour.ToString(@"hh\:mm")}";
				}
				return timeText;
			}
		}

		public int InitialHour
		{
			get => _initialHour;
			set => SetProperty(ref _initialHour, value);
		}

		public int FinalHour
		{
			get => _finalHour;
			set => SetProperty(ref _finalHour, value);
		}

		public int OffsetInicio
		{
			get => _offsetInicio;
			set => SetProperty(ref _offsetInicio, value);
		}
		public int OffsetFin
		{
			get => _offsetFin;
			set => SetProperty(ref _offsetFin, value);
		}

		public int EventConceptCI { get; set; }

		public string Text
		{
			get => _text;
			set => SetProperty(ref _text, value);
		}
		public string ShortText
		{
			get => _shortText;
			set => SetProperty(ref _shortText, value);
		}

		/// <summary>
		/// Reapplies the background rule, so a non-pending event's background follows the new
		/// colour while a pending one stays white.
		/// </summary>
		public Color EventColor
		{
			get => _eventColor;
			set
			{
				SetProperty(ref _eventColor, value);
				SetBackgroundEventColor();
			}
		}
		public Color BackgroundEventColor
		{
			get => _backgroundEventColor;
			set => SetProperty(ref _backgroundEventColor, value);
		}

		Xamarin.Forms.ImageSource _source;
		public Xamarin.Forms.ImageSource Source
		{
			get => _source;
			set
			{
				SetProperty(ref _source, value);
			}
		}

		public Priority Priority
		{
			get => priority;
			set => SetProperty(ref priority, value);
		}

		/// <summary>
		/// SetEstadoPendiente runs after aplicacion and Justificado are assigned because it reads
		/// both. The background is first computed with the default EventColor and is computed again
		/// when EventColor is set.
		/// </summary>
		public DayEventModel(int id, int aplicacionOrigen, int aplicacion, DateTime date, int estado, int? justificado, bool? canDelete, eTipoAnotacion tipoAnotacion, eEventType type = eEventType.FullDay)
		{
			this.id = id;
			AplicacionOrigen = aplicacionOrigen;
			this.aplicacion = aplicacion;
			TipoAnotacion = tipoAnotacion;
			_date = date;
			_type = type;
			_canDelete = canDelete;
			_estado = estado;
			Justificado = justificado;

			SetEstadoPendiente(estado);

			SetImageSource();

#pragma warning disable RCS1170 // Use read-only auto-implemented property.
			// Sends this model with the message "DeleteEvent"; subscribers carry out the removal.
			DeleteCommand = new Command(() =>
			{
				MessagingCenter.Send(this, "DeleteEvent");
			});
#pragma warning restore RCS1170 // Use read-only auto-implemented property.
		}

		/// <summary>
		/// Returns the hash of the argument, not of this event; as a separate overload it leaves
		/// object.GetHashCode unchanged.
		/// </summary>
		public int GetHashCode(Object obj)
		{
			return obj.GetHashCode();
		}

		/// <summary>
		/// True only when the flag is present and true, the delete-annotations permission is on,
		/// and the state is one of the deletable states.
		/// </summary>
		public bool CanDelete()
		{
			bool canBeDeleted = false;

			if (_canDelete.HasValue)
			{
				canBeDeleted = _canDelete.Value && TMSettings.PermisosSettings.CONSULTA_VALIDACIONES_BORRAR_ANOTACIONES && TempoMobile.WebClient.PCL.Enumerations.EstadoAnotacionETempo.EstadosEliminables.Ids().Contains(_estado);
			}

			return canBeDeleted;
		}

		void SetImageSource()
		{
			Source = Pendiente ? ImageSource.FromResource("question", null) : null;
		}

		public void Update(int id, int nuevoEstado, int aplicacion)
		{
			this.id = id;
			this.aplicacion = aplicacion;
			_estado = nuevoEstado;

			this.SetEstadoPendiente(nuevoEstado);
		}

		/// <summary>
		/// For application 1, only the marking status Pendiente counts. For other applications, an
		/// event is pending if its state is in the pending set or Justificado is null or 1.
		/// Example: Justificado 0 with a non-pending state gives not pending.
		/// </summary>
		public void SetEstadoPendiente(int nuevoEstado)
		{
			if (Aplicacion == 1)
			{
				Pendiente = nuevoEstado == (int)WebClient.PCL.Models.eEstadoMarcaje.Pendiente;
			}
			else
			{
				Pendiente = TempoMobile.WebClient.PCL.Enumerations.EstadoAnotacionETempo.EstadosPendientes.Ids().Contains(nuevoEstado) || !Justificado.HasValue || (Justificado.HasValue && Justificado.Value == 1);
			}
		}

		/// <summary>
		/// Pending events get a white background; others use EventColor.
		/// </summary>
		void SetBackgroundEventColor()
		{
			BackgroundEventColor = Pendiente ? Color.White : EventColor;
		}
	}

	public static class DayEventModelExtensions
	{
		/// <summary>
		/// Date, state and texts play no part; a null y throws when its Id is read.
		/// </summary>
		public static bool EqualEvent(this DayEventModel x, DayEventModel y)
		{
			return x.Id == y.Id && x.TipoAnotacion == y.TipoAnotacion && x.Aplicacion == y.Aplicacion;
		}
	}
}
