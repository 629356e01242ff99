/*
 * Displays one month cell of a calendar year: the month name in the user's language above a
 * YearMiniMonthView that holds the days. Init sets the date, fills the label and adds the mini
 * month to the grid. Changes to the Events and Holidays bindable properties are then forwarded to
 * that mini month, which is found as the grid's last child. The header row height and label font
 * shrink in landscape and are restored in portrait, rechecked on every size allocation. A tap asks
 * an ancestor CalendarYearView to switch to this month.
 */
using TempoMobile.Core.Models.Calendar.Month;
using static TempoMobile.Core.TMSettings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace TempoMobile.Calendar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class YearMonthView : ContentView
    {
        /// <summary>
        /// Set only by Init; it is the month shown in the label and the one passed to ChangeMonth
        /// on tap.
        /// </summary>
        public DateTime Date { get; private set; }

        /// <summary>
        /// Events bindable property.
        /// </summary>
        public static readonly BindableProperty EventsProperty = BindableProperty.Create(
            "Events",
            typeof(IList<DayEventModel>),
            typeof(YearMonthView),
            null,
            propertyChanged: EventsChanged);

        public IList<DayEventModel> Events
        {
            get { return (IList<DayEventModel>)GetValue(EventsProperty); }
            set { SetValue(EventsProperty, value); }
        }

        public static readonly BindableProperty HolidaysProperty = BindableProperty.Create(
            "Holidays",
            typeof(IList<DateTime>),
            typeof(YearMonthView),
            null,
            propertyChanged: HolidaysChanged);

        public IList<DateTime> Holidays
        {
            get { return (IList<DateTime>)GetValue(HolidaysProperty); }
            set { SetValue(HolidaysProperty, value); }
        }

        /// <summary>
        /// Captured from the XAML layout in the constructor so portrait sizes can be restored after
        /// landscape overrides them.
        /// </summary>
        double Initial_monthLabel_FontSize;
        double width;
        double height;
        GridLength Initial_grid_RowDefinitions_Height = 0;

        public YearMonthView()
        {
            InitializeComponent();
            Initial_monthLabel_FontSize = this.monthLabel.FontSize;
            Initial_grid_RowDefinitions_Height = this.grid.RowDefinitions.First().Height;
        }

        /// <summary>
        /// Returns this so construction and Init can be chained. Calling it again adds another mini
        /// month, and the forwarding methods then reach only the newest one.
        /// </summary>
        public YearMonthView Init(DateTime date)
        {
            Date = date;

            SetItems();

            return this;
        }

        /// <summary>
        /// Pushes the whole current Events list rather than just model, so the mini month always
        /// mirrors the bound list. Nothing happens if the last grid child is not a
        /// YearMiniMonthView.
        /// </summary>
        public void AddEvent(DayEventModel model)
        {
            var miniMonthView = grid.Children.LastOrDefault() != null ? grid.Children.LastOrDefault() as YearMiniMonthView : null;
            if (miniMonthView != null)
            {
                miniMonthView.Events = Events;
            }
        }

        public void RemoveEvent(DateTime date)
        {
            var miniMonthView = grid.Children.LastOrDefault() != null ? grid.Children.LastOrDefault() as YearMiniMonthView : null;
        }

        public void RemoveAllEvents()
        {
            var miniMonthView = grid.Children.LastOrDefault() != null ? grid.Children.LastOrDefault() as YearMiniMonthView : null;
            if (miniMonthView != null)
            {
                // Clears by giving the mini month a fresh empty list instead of its current one.
                miniMonthView.Events = new List<DayEventModel>();
            }
        }

        #region Private methods
        void SetItems()
        {


            // For example, with a Spanish culture, "MMMM" gives the full month name in Spanish.
            CultureInfo ci = new CultureInfo(UsuarioSettings.IDIOMA);
            monthLabel.Text = Date.ToString("MMMM", ci);

            ChangeOrientation();

            var miniMonthView = new YearMiniMonthView(Date);
            // Arguments are left, right, top and bottom, so the mini month fills column 0, row 1.
            // Being added last makes it the child that the forwarding methods look up.
            grid.Children.Add(miniMonthView, 0, 1, 1, 2);
        }

        /// <summary>
        /// Compares the main page's height and width, not this view's. In landscape the header row
        /// is fixed at 13 units and the font at 10.
        /// </summary>
        void ChangeOrientation()
        {
            //Landscape
            if (Application.Current.MainPage.Height < Application.Current.MainPage.Width)
            {
                this.grid.RowDefinitions.First().Height = 13;
                monthLabel.FontSize = 10;
            }
            else
            {
                //Portrait
                this.grid.RowDefinitions.First().Height = this.Initial_grid_RowDefinitions_Height;
                monthLabel.FontSize = Initial_monthLabel_FontSize;
            }
        }
        #endregion

        #region Bindable Properties
        /// <summary>
        /// A null new list returns early and leaves the mini month's events as they were. Only
        /// observable collections get their items pushed and their later changes handled.
        /// </summary>
        private static void EventsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (YearMonthView)bindable;

            if (control.Events == null)
                return;

            control.RemoveAllEvents();


            var newObservableCollection = newValue as System.Collections.Specialized.INotifyCollectionChanged;
            if (newObservableCollection != null)
            {
                // Each AddEvent re-sends the full list, so a collection of three items sets the
                // mini month's Events three times.
                foreach (DayEventModel newItem in (System.Collections.IList)newObservableCollection)
                {
                    control.AddEvent(newItem);
                }

                newObservableCollection.CollectionChanged += (sender, args) =>
                {
                    if (args.NewItems != null)
                    {
                        foreach (DayEventModel newItem in args.NewItems)
                        {
                            control.AddEvent(newItem);
                        }
                    }
                    if (args.OldItems != null)
                    {
                        foreach (DayEventModel oldItem in args.OldItems)
                        {
                            // Removed items are routed by their Date alone.
                            control.RemoveEvent(oldItem.Date);
                        }
                    }
                };
            }
        }

        private static void HolidaysChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (YearMonthView)bindable;

            if (control.Holidays == null)
                return;

            var monthView = control.grid.Children.LastOrDefault() != null ? control.grid.Children.LastOrDefault() as YearMiniMonthView : null;
            if (monthView != null)
            {
                monthView.Holidays = control.Holidays;
            }
        }
        #endregion

        private void Month_Tapped(object sender, EventArgs e)
        {
            // Works only when this view sits exactly four parents below a CalendarYearView. With
            // any other nesting, view is null and the tap does nothing.
            var view = Parent.Parent.Parent.Parent as CalendarYearView;
            view?.ChangeMonth(Date);
        }

        /// <summary>
        /// Runs on every layout pass, so a rotation reapplies the orientation sizes.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            this.width = width;
            this.height = height;

            //Initial_monthLabel_FontSize
            if (Initial_monthLabel_FontSize == 0)
            {
                // Falls back to capturing the font size here if the constructor captured zero.
                Initial_monthLabel_FontSize = this.monthLabel.FontSize;
            }

            //Initial_grid_RowDefinitions_Height
            if (Initial_grid_RowDefinitions_Height.Value == 0)
            {
                Initial_grid_RowDefinitions_Height = this.grid.RowDefinitions.First().Height;
            }

            ChangeOrientation();
        }
    }
}
