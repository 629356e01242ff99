/*
 * Models one day cell of a month calendar, holding its date, flags and events and deriving the
 * cell's colors and indicator visibility from them. Setting Selected or IsHoliday reruns
 * SetColors, which picks colors by priority: selected first, then today, then holiday, then a
 * plain day. Changes to Events recompute the event indicator and pending flag through the
 * collection's change notification, so callers never set those two directly.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using FenveRix.Controls;
using FenveRix.Extensions;
using TempoMobile.Core.Models.Calendar.Month;
using TempoMobile.Core.Models.Calendar.Common;
using TempoMobile.WebClient.PCL.Enumerations;

namespace TempoMobile.Calendar
{
    public class DayDataModel : BaseCalendarModel
    {
        /// <summary>
        /// These static colors are shared by every instance and are read only when colors are
        /// assigned, so changing them affects later assignments, not cells already colored.
        /// </summary>
        public static Color TodayColor = ColorExtensions.RedColor;
        public static Color SelectedDayColor = Styles.Colors.GetMainColor();
        public static Color NegativeColorSelectedDay = Color.White;
        private bool _visibleIndicator;
        private BulkObservableCollection<DayEventModel> _events;
        private bool _selected;
        private bool _isHoliday;
        private bool _hasPendentEvent;
        private Color _selectedColor = Color.Transparent;
        private Color _holidayColor = ColorExtensions.TextColor();
        private Color _negativeColor = ColorExtensions.TextColor();
        private bool _visibleCircle;

        public DayDataModel(DateTime date, bool disabled = false)
        {
            Date = date;
            Disabled = disabled;
            // Initial colors are set here without SetColors, so only today gets the red circle at
            // construction; HolidayColor keeps the text color until IsHoliday or Selected is set.
            SelectedColor = IsToday ? TodayColor : Color.Transparent;
            NegativeColor = IsToday ? NegativeColorSelectedDay : ColorExtensions.TextColor();
            VisibleCircle = IsToday;
            // Reading Events creates the collection lazily, so this subscription also guarantees
            // it exists before any event is added.
            Events.CollectionChanged += Events_CollectionChanged;
        }

        public string Day => Date.Day.ToString();
        
        public DateTime Date { get; private set; }

        public bool Disabled { get; private set; }

        /// <summary>
        /// This is exact DateTime equality, so a Date carrying a time of day never counts as today.
        /// </summary>
        public bool IsToday => Date == DateTime.Today.Date;
        
        public bool Selected
        {
            get => _selected;
            set
            {
                // SetColors reads the _selected field, so the new value must be stored before it
                // runs.
                SetProperty(ref _selected, value);
                SetColors();
                VisibleIndicator = AnyEventIgnoreHorarioGrupoHorario();
            }
        }

        public bool VisibleIndicator
        {
            get => _visibleIndicator;
            set => SetProperty(ref _visibleIndicator, value);
        }

        public bool IsHoliday
        {
            get => _isHoliday;
            set
            {
                SetProperty(ref _isHoliday, value);
                SetColors();
            }
        }

        public bool HasPendentEvent
        {
            get => _hasPendentEvent;
            set => SetProperty(ref _hasPendentEvent, value);
        }

        public bool VisibleCircle
        {
            get => _visibleCircle;
            set => SetProperty(ref _visibleCircle, value);
        }

        public Color SelectedColor
        {
            get => _selectedColor;
            set => SetProperty(ref _selectedColor, value);
        }

        public Color HolidayColor
        {
            get => _holidayColor;
            set => SetProperty(ref _holidayColor, value);
        }

        public Color NegativeColor
        {
            get => _negativeColor;
            set => SetProperty(ref _negativeColor, value);
        }

        public BulkObservableCollection<DayEventModel> Events => _events ?? (_events = new BulkObservableCollection<DayEventModel>());

        private bool AnyEventIgnoreHorarioGrupoHorario()
        {
            // Events of type Horario or GrupoHorarios are ignored; for example, a day with only a
            // Horario entry gives false, one extra event of any other type gives true, and an
            // empty list gives false.
            return Events.Where(e => e.TipoAnotacion != eTipoAnotacion.GrupoHorarios && e.TipoAnotacion != eTipoAnotacion.Horario).Any();
        }

        private void Events_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            VisibleIndicator = AnyEventIgnoreHorarioGrupoHorario();
            HasPendentEvent = Events.Any(ev => ev.Pendiente);
        }

        private void SetColors()
        {
            // A selected day shows the main-color circle with a white number, or a red number if
            // it is a holiday.
            if (_selected)
            {
                VisibleCircle = true;
                SelectedColor = SelectedDayColor;
                NegativeColor = NegativeColorSelectedDay;
                if (IsHoliday)
                {
                    HolidayColor = ColorExtensions.RedColor;
                    NegativeColor = HolidayColor;
                }

                return;
            }

            // Today, when not selected, keeps its red circle and white number; being a holiday
            // changes only HolidayColor.
            if (IsToday)
            {
                VisibleCircle = true;
                SelectedColor = TodayColor;
                NegativeColor = NegativeColorSelectedDay;
                if (IsHoliday)
                {
                    HolidayColor = ColorExtensions.RedColor;
                }
            }
            else
            {
                // VisibleCircle is left as it was, but the circle color is transparent and the
                // number turns red.
                if (IsHoliday)
                {
                    HolidayColor = ColorExtensions.RedColor;
                    SelectedColor = Color.Transparent;
                    NegativeColor = HolidayColor;
                }
                else
                {
                    // A plain day resets every color and hides the circle, undoing an earlier
                    // selection.
                    VisibleCircle = false;
                    HolidayColor = ColorExtensions.TextColor();
                    SelectedColor = Color.Transparent;
                    NegativeColor = ColorExtensions.TextColor();
                }
            }
        }
    }
}
