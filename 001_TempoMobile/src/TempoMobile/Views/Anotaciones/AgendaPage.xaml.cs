/*
 * Builds the month agenda page in code: an add-annotation toolbar button and a calendar month view
 * inside a scroll view. Each control is wired by bindings to properties and commands named after
 * AgendaMonthPageVM members. The bindings resolve against whatever BindingContext the page
 * receives, so that context must expose members with those names.
 */
using FenveRix.Controls;
using FenveRix.Views;
using TempoMobile.ViewModels.Anotaciones;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TempoMobile.Views.Anotaciones
{
    public partial class AgendaPage : BaseContentPage
    {
        public AgendaPage()
        {
            InitializeComponent();

            var newAnnotation = new HideableToolbarItem
            {
                Icon = "ic_toolbar_add.png",
                Parent = this,
                Priority = 1,
            };
            // The binding path comes from nameof, so renaming the view-model member also updates
            // the path.
            newAnnotation.SetBinding(MenuItem.CommandProperty, nameof(AgendaMonthPageVM.NewAnnotationCommand));

            ToolbarItems.Add(newAnnotation);

            // Visibility is bound to HasPermissionRequestAnnotations rather than checked once, so
            // the button can appear or disappear while the page is open.
            newAnnotation.SetBinding(HideableToolbarItem.IsVisibleProperty, nameof(AgendaMonthPageVM.HasPermissionRequestAnnotations));
            
            // Each day cell lists at most three events.
            var monthView = new TempoMobile.Calendar.CalendarMonthView
            {
                MaxNumberOfDayEventsToDisplay = 3
            };
            // MonthModel supplies the month's data. The command bindings let month changes, year
            // changes and day taps reach the view model.
            monthView.SetBinding(TempoMobile.Calendar.CalendarMonthView.ModelProperty, nameof(AgendaMonthPageVM.MonthModel));
            monthView.SetBinding(TempoMobile.Calendar.CalendarMonthView.ChangeMonthCommandProperty, nameof(AgendaMonthPageVM.ChangeMonthCommand));
            monthView.SetBinding(TempoMobile.Calendar.CalendarMonthView.ChangeYearCommandProperty, nameof(AgendaMonthPageVM.ChangeYearCommand));
            monthView.SetBinding(TempoMobile.Calendar.CalendarMonthView.SelectedDayCommandProperty, nameof(AgendaMonthPageVM.SelectedDayCommand));
            monthView.SetBinding(TempoMobile.Calendar.CalendarMonthView.SelectedDayProperty, nameof(AgendaMonthPageVM.SelectedDay));

            // The scroll view fills the available height, so the month grid can still be scrolled
            // when it is taller than the screen.
            var scrollView = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = monthView
            };

            Content = scrollView;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnOrientantionChanged()
        {
            base.OnOrientantionChanged();
        }
    }
}
