/*
 * Shows a twelve-month year grid with a tappable year label and a year picker, and pushes
 * per-month event and holiday lists into one YearMonthView per month. Setting Year rebuilds the
 * grid and rebinds events from Events. Changes to Events and Holidays reset and refill each month
 * child by its index, so they rely on the grid children being added in January-to-December order.
 * When Events is an observable collection, its CollectionChanged notifications rebind only the
 * affected months. Year selection and month navigation go to the bound commands, and the header is
 * shrunk or restored as the main page switches between landscape and portrait.
 */
using FenveRix.Controls;
using FenveRix.Diagnostics;
using FenveRix.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using TempoMobile.Core.Models.Calendar.Month;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TempoMobile.Calendar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarYearView : ContentView
    {
        #region Fields
        /// <summary>
        /// Defaults to the current year when the control is created; every change runs YearChanged,
        /// which rebuilds all twelve month views.
        /// </summary>
        public static readonly BindableProperty YearProperty = BindableProperty.Create(nameof(Year), typeof(int), typeof(CalendarYearView), DateTime.Now.Year, propertyChanged: YearChanged);

        public int Year
        {
            get { return (int)GetValue(YearProperty); }
            set { SetValue(YearProperty, value); }
        }

        /// <summary>
        /// The full event list for the view; months are picked out of it by date in BindEvent, so
        /// it may hold events from other years.
        /// </summary>
        public static readonly BindableProperty EventsProperty = BindableProperty.Create(nameof(Events), typeof(IList<DayEventModel>), typeof(CalendarYearView), propertyChanged: EventsChanged);

        public IList<DayEventModel> Events
        {
            get { return (IList<DayEventModel>)GetValue(EventsProperty); }
            set { SetValue(EventsProperty, value); }
        }

        /// <summary>
        /// Holidays are split by month only, not by year, so a date in any year lands in that
        /// month's view.
        /// </summary>
        public static readonly BindableProperty HolidaysProperty = BindableProperty.Create(nameof(Holidays), typeof(IList<DateTime>), typeof(CalendarYearView), propertyChanged: HolidaysChanged);

        public IList<DateTime> Holidays
        {
            get { return (IList<DateTime>)GetValue(HolidaysProperty); }
            set { SetValue(HolidaysProperty, value); }
        }

        /// <summary>
        /// Invoked with the picker's selected item once the picker loses focus after a tap on the
        /// year label.
        /// </summary>
        public static readonly BindableProperty ChangeYearCommandProperty = BindableProperty.Create(nameof(ChangeYearCommand), typeof(ICommand), typeof(CalendarYearView), defaultBindingMode: BindingMode.OneWay);

        public ICommand ChangeYearCommand
        {
            get { return (ICommand)GetValue(ChangeYearCommandProperty); }
            set { SetValue(ChangeYearCommandProperty, value); }
        }

        /// <summary>
        /// Receives the date passed to ChangeMonth; runs only when the app's main page passes the
        /// navigation check in ChangeMonth.
        /// </summary>
        public static readonly BindableProperty ShowMonthCommandProperty = BindableProperty.Create(nameof(ShowMonthCommand), typeof(ICommand), typeof(CalendarYearView), defaultBindingMode: BindingMode.OneWay);

        public ICommand ShowMonthCommand
        {
            get { return (ICommand)GetValue(ShowMonthCommandProperty); }
            set { SetValue(ShowMonthCommandProperty, value); }
        }

        /// <summary>
        /// Header sizes captured from the XAML so that ChangeOrientation can restore them in
        /// portrait after shrinking them in landscape.
        /// </summary>
        private GridLength Initial_GridPickerContainer_RowDefinitions_Height = 0;
        private double Initial_year_FontSize;
        private double Initial_yearPicker_FontSize;
        /// <summary>
        /// Last size seen by OnSizeAllocated, so that repeated layout passes at the same size skip
        /// the orientation update.
        /// </summary>
        private double width;
        private double height;
        #endregion

        #region Constructor

        /// <summary>
        /// The initial sizes must be read before SetItems, because SetItems calls
        /// ChangeOrientation, which may overwrite them with the landscape values.
        /// </summary>
        public CalendarYearView()
        {
            InitializeComponent();
            Initial_year_FontSize = year.FontSize;
            Initial_yearPicker_FontSize = yearPicker.FontSize;
            Initial_GridPickerContainer_RowDefinitions_Height = GridPickerContainer.RowDefinitions.First().Height;
            SetItems();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Checks that navigation can be pushed before running the command: the main page must be a
        /// NavigationPage, or a FlyoutPage whose Detail is one. Otherwise it throws instead of
        /// executing.
        /// </summary>
        public void ChangeMonth(DateTime date)
        {
            if (ShowMonthCommand != null && ShowMonthCommand.CanExecute(date))
            {
                bool throwExecption = false;

                #region Check Navigation
                if (Application.Current.MainPage is FlyoutPage flyout)
                {
                    if (!(flyout.Detail is NavigationPage))
                    {
                        throwExecption = true;
                    }
                }
                else if (!(Application.Current.MainPage is NavigationPage))
                {
                    throwExecption = true;
                }
                if (throwExecption)
                {
                    throw new Exception("In order to change year, CalendarMonthView must be enclosed in a NavigationPage");
                }
                #endregion

                // Runs only when the command exists and CanExecute(date) returned true; otherwise
                // the call does nothing.
                ShowMonthCommand.Execute(date);
            }
        }
        #endregion
        #region Event Handling
        /// <summary>
        /// Opens the year picker only if ChangeYearCommand is set and CanExecute(null) is true. The
        /// command itself runs later, from YearPicker_Unfocused.
        /// </summary>
        private void YearTapped(object sender, EventArgs e)
        {
            if (ChangeYearCommand != null && ChangeYearCommand.CanExecute(null))
            {
                yearPicker.Focus();
                // The handler removes itself when it runs, so each tap leads to at most one
                // command execution.
                yearPicker.Unfocused += YearPicker_Unfocused;
            }
        }

        #endregion
        #region Private Methods
        private void ClearGrid()
        {
            yearGrid.Children.Clear();
        }

        /// <summary>
        /// Rebuilds the whole grid for the current Year. The children are added in month order,
        /// which gives index 0 to January and index 11 to December; BindEvent and HolidaysChanged
        /// depend on that order.
        /// </summary>
        private void SetItems()
        {
            ClearGrid();

            year.Text = this.Year.ToString();

            ChangeOrientation();


            using (Chronometer chrono = new Chronometer(false))
            {
                chrono.AddTitleToResumeMessage("SetItems");

                // Children.Add(view, column, row) lays the months out three per row over four
                // rows. For example, May goes to column 1, row 1, and October to column 0, row 3.
                yearGrid.Children.Add(new YearMonthView().Init(new DateTime(this.Year, 1, 1)), 0, 0);
                chrono.Lap("enero");

                yearGrid.Children.Add(new YearMonthView().Init(new DateTime(this.Year, 2, 1)), 1, 0);
                chrono.Lap("febrero");

                yearGrid.Children.Add(new YearMonthView().Init(new DateTime(this.Year, 3, 1)), 2, 0);
                chrono.Lap("marzo");

                yearGrid.Children.Add(new YearMonthView().Init(new DateTime(this.Year, 4, 1)), 0, 1);
                chrono.Lap("abril");

                yearGrid.Children.Add(new YearMonthView().Init(new DateTime(this.Year, 5, 1)), 1, 1);
                chrono.Lap("mayo");

                yearGrid.Children.Add(new YearMonthView().Init(new DateTime(this.Year, 6, 1)), 2, 1);
                chrono.Lap("junio");

                yearGrid.Children.Add(new YearMonthView().Init(new DateTime(this.Year, 7, 1)), 0, 2);
                chrono.Lap("julio");

                yearGrid.Children.Add(new YearMonthView().Init(new DateTime(this.Year, 8, 1)), 1, 2);
                chrono.Lap("agosto");

                yearGrid.Children.Add(new YearMonthView().Init(new DateTime(this.Year, 9, 1)), 2, 2);
                chrono.Lap("septiembre");

                yearGrid.Children.Add(new YearMonthView().Init(new DateTime(this.Year, 10, 1)), 0, 3);
                chrono.Lap("octubre");

                yearGrid.Children.Add(new YearMonthView().Init(new DateTime(this.Year, 11, 1)), 1, 3);
                chrono.Lap("noviembre");

                yearGrid.Children.Add(new YearMonthView().Init(new DateTime(this.Year, 12, 1)), 2, 3);
                chrono.Lap("diciembre");
            }

            // The month views are new and empty at this point, so events are bound again from the
            // Events list.
            SetEvents();
        }

        /// <summary>
        /// Compares the main page's own size, not this view's. Landscape means height is less than
        /// width, and then fixed compact sizes are applied; otherwise the captured initial sizes
        /// come back.
        /// </summary>
        private void ChangeOrientation()
        {
            if (Application.Current.MainPage.Height < Application.Current.MainPage.Width) // landscape
            {
                year.FontSize = 15;
                yearPicker.FontSize = 15;
                GridPickerContainer.RowDefinitions.First().Height = 20;
            }
            else
            {
                year.FontSize = Initial_year_FontSize;
                yearPicker.FontSize = Initial_yearPicker_FontSize;
                GridPickerContainer.RowDefinitions.First().Height = Initial_GridPickerContainer_RowDefinitions_Height;
            }
        }


        /// <summary>
        /// The value is a boxed int here, so in practice it goes down the SetItems path and
        /// rebuilds the grid.
        /// </summary>
        private static void YearChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (CalendarYearView)bindable;
            if (newValue != null)
            {
                control.SetItems();
            }
            else
            {
                control.ClearGrid();
            }
        }

        /// <summary>
        /// Each time the list is replaced, all twelve months are first cleared. Events are then
        /// pushed only when the new list raises collection notifications.
        /// </summary>
        private static void EventsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (CalendarYearView)bindable;
            if (control.Events == null) return;

            // Reads children by index 0 to 11, so the grid must already hold all twelve month
            // views.
            for (int i = 0; i < 12; i++)
            {
                control.yearGrid.Children.ElementAt(i).SetValue(YearMonthView.EventsProperty, Enumerable.Empty<DayEventModel>());
            }

            if (newValue is INotifyCollectionChanged collectionChanged)
            {
                // Binding each item rebinds that item's whole month, so several events in the same
                // month refill that month more than once.
                foreach (DayEventModel newItem in (IList)collectionChanged)
                {
                    BindEvent(control, newItem);
                }

                // Incremental updates: each added or removed item causes its month to be rebuilt
                // from control.Events as it now is. This drops removed items and adds new ones
                // without tracking each item on its own.
                collectionChanged.CollectionChanged += (sender, args) =>
                {
                    using (Chronometer chrono = new Chronometer(true))
                    {
                        chrono.AddTitleToResumeMessage("Collection changed");
                        if (args.Action != NotifyCollectionChangedAction.Reset)
                        {
                            if (args.NewItems != null)
                            {
                                foreach (var item in args.NewItems)
                                {
                                    if (item is IList<DayEventModel> newitemlist)
                                    {
                                        // When a whole list is added as one item, each distinct
                                        // month is rebound only once, in ascending order. For
                                        // example, events on 3 Mar, 20 Mar and 1 Jan rebind month
                                        // 1 and then month 3.
                                        foreach (var month in newitemlist
                                        .Select(item => item.Date.Month).Distinct().OrderBy(x => x).ToList())
                                        {
                                            BindEvent(control, month);
                                            chrono.Lap("newItem");
                                        }
                                    }
                                    else if (item is DayEventModel newitem)
                                    {
                                        BindEvent(control, newitem);
                                    }
                                }
                            }

                            // Rebinding an old item's month recomputes that month from Events,
                            // which no longer contains the item. The removed event therefore
                            // disappears from the view.
                            if (args.OldItems != null)
                            {
                                foreach (var item in args.OldItems)
                                {
                                    if (item is IList<DayEventModel> olditemlist)
                                    {
                                        foreach (var olditem in olditemlist)
                                        {
                                            BindEvent(control, olditem);
                                        }
                                    }
                                    else if (item is DayEventModel olditem)
                                    {
                                        BindEvent(control, olditem);
                                    }

                                    chrono.Lap("olditem");
                                }
                            }
                        }
                        else
                        {
                            // A Reset action carries no item lists, so every month is emptied at
                            // once.
                            UnbindEvents(control);
                        }
                    }
                };
            }
        }

        private static void HolidaysChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (CalendarYearView)bindable;
            if (control.Holidays == null) return;

            for (int i = 0; i < 12; i++)
            {
                // For i = 0 this selects dates whose month is 1 and gives them to the January
                // view; the year of each date is ignored.
                var holidays = control.Holidays.Where(hol => hol.Month == (i + 1)).ToList();
                control.yearGrid.Children.ElementAt(i).SetValue(YearMonthView.HolidaysProperty, holidays);
            }
        }

        /// <summary>
        /// Each event rebinds its own month, so a month with n events is rebuilt n times, each time
        /// from the full Events list.
        /// </summary>
        private void SetEvents()
        {
            if (Events != null && Events.Any())
            {
                var events = Events.ToList();
                foreach (var item in Events)
                {
                    BindEvent(this, item);
                }
            }
        }

        /// <summary>
        /// Maps the event to its month number; its year is ignored here and is filtered later in
        /// the int overload.
        /// </summary>
        private static void BindEvent(CalendarYearView control, DayEventModel newItem)
        {
            if (!control.yearGrid.Children.Any()) return;

            var month = newItem.Date.Month;
            BindEvent(control, month);
        }

        /// <summary>
        /// Replaces the month's collection with a new one holding the Events entries that match
        /// both Year and month. With Year 2024, an event on 2024-03-15 goes to child index 2, and
        /// one on 2023-03-15 is left out.
        /// </summary>
        private static void BindEvent(CalendarYearView control, int month)
        {
            if (!control.yearGrid.Children.Any()) return;

            // A null Events list gives an empty collection, so the month view is cleared rather
            // than left with stale items.
            var _Events = control.Events
                ?.Where(ev => ev.Date.Year == control.Year && ev.Date.Month == month).ToList();
            IEnumerable<DayEventModel> events = _Events ?? Enumerable.Empty<DayEventModel>();
            BulkObservableCollection<DayEventModel> notificableCollection = new BulkObservableCollection<DayEventModel>();
            notificableCollection.AddRange(events);
            control.yearGrid.Children.ElementAt(month - 1).SetValue(YearMonthView.EventsProperty, notificableCollection);
        }

        /// <summary>
        /// Does nothing when the grid has no children.
        /// </summary>
        private static void UnbindEvents(CalendarYearView control)
        {
            if (!control.yearGrid.Children.Any()) return;

            BulkObservableCollection<DayEventModel> notificableCollection = new BulkObservableCollection<DayEventModel>();
            notificableCollection.AddRange(Enumerable.Empty<DayEventModel>());
            // One empty collection instance is shared by all twelve month views.
            control.yearGrid.Children.ForEach(month => month.SetValue(YearMonthView.EventsProperty, notificableCollection));
        }

        /// <summary>
        /// Unsubscribes first so that the handler added in YearTapped runs once per tap. It then
        /// passes the picker's selection, which may be null, straight to the command.
        /// </summary>
        private void YearPicker_Unfocused(object sender, FocusEventArgs e)
        {
            yearPicker.Unfocused -= YearPicker_Unfocused;
            ChangeYearCommand.Execute(yearPicker.SelectedItem);
        }
        #endregion

        /// <summary>
        /// The layout pass may deliver the same size many times, so orientation is rechecked only
        /// when width or height actually changes.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (this.width != width || this.height != height)
            {
                this.width = width;
                this.height = height;

                // A captured value of zero is treated as not yet known and is captured again from
                // the controls. This happens before ChangeOrientation could replace it with the
                // landscape values.
                if (Initial_year_FontSize == 0) Initial_year_FontSize = year.FontSize;
                if (Initial_yearPicker_FontSize == 0) Initial_yearPicker_FontSize = yearPicker.FontSize;
                if (Initial_GridPickerContainer_RowDefinitions_Height.Value == 0) Initial_GridPickerContainer_RowDefinitions_Height = GridPickerContainer.RowDefinitions.First().Height;

                ChangeOrientation();
            }
        }
    }
}
