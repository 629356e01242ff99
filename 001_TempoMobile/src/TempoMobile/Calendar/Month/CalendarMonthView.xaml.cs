/*
 * Lays out a month of day models as a seven-column grid of tappable cells and reports taps as a
 * selected day. Setting Model updates the header text and rebuilds the grid through SetItems, and
 * changing Mode swaps the template selector and rebuilds it too. SetItems clears the grid,
 * redefines rows and columns in SetGridSpacings, then builds each cell in GetItemView and places
 * it by its index. A tap on a current-month cell goes through the shared selection command, which
 * sets SelectedDay, flags matching days as Selected and runs SelectedDayCommand. Header taps are
 * forwarded to ChangeMonthCommand or ChangeYearCommand.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using FenveRix.Controls;
using FenveRix.Diagnostics;
using TempoMobile.Calendar.Month;
using TempoMobile.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;

namespace TempoMobile.Calendar
{

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CalendarMonthView : ContentView
	{
		/// <summary>
		/// Last grid width seen in Compact mode; GridMonth_SizeChanged recomputes spacings only
		/// when the width differs from this value.
		/// </summary>
		double _width;
		double _rowHeight;

		/// <summary>
		/// Re-entry guard for the selection command: while a selection is being applied, further
		/// invocations are dropped.
		/// </summary>
		bool _disabledCommand;
		/// <summary>
		/// Model.Days is read as whole weeks, so the row count uses integer division: 35 days give
		/// 5 rows, while 37 days also give 5 rows and the last two are never placed.
		/// </summary>
		const int NUMBER_OF_COLUMNS = 7;
		/// <summary>
		/// One command instance is shared by every cell's tap gesture, and the tapped day arrives
		/// as its parameter.
		/// </summary>
		readonly ICommand _selectedCommand;
		public static readonly BindableProperty ModelProperty = BindableProperty.Create(nameof(Model), typeof(MonthDataModel), typeof(CalendarMonthView), null, propertyChanged: ModelChanged);
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CalendarMonthView), null,propertyChanged: null,defaultBindingMode: BindingMode.OneWay);
        public static readonly BindableProperty ChangeMonthCommandProperty = BindableProperty.Create(nameof(ChangeMonthCommand), typeof(ICommand), typeof(CalendarMonthView), null, BindingMode.OneWay);
        public static readonly BindableProperty ChangeYearCommandProperty = BindableProperty.Create(nameof(ChangeYearCommand), typeof(ICommand), typeof(CalendarMonthView), null, BindingMode.OneWay);
        public static readonly BindableProperty SelectedDayCommandProperty = BindableProperty.Create(nameof(SelectedDayCommand), typeof(ICommand), typeof(CalendarMonthView), null, BindingMode.OneWay);
        /// <summary>
        /// Two-way, so a day chosen by tapping flows back to the bound source.
        /// </summary>
        public static readonly BindableProperty SelectedDayProperty = BindableProperty.Create(nameof(SelectedDay), typeof(DayDataModel), typeof(CalendarMonthView), null, BindingMode.TwoWay);
        /// <summary>
        /// The default of int.MaxValue places no limit on the events shown per day in Expanded
        /// mode.
        /// </summary>
        public static readonly BindableProperty MaxNumberOfDayEventsToDisplayProperty = BindableProperty.Create(nameof(MaxNumberOfDayEventsToDisplay), typeof(int), typeof(CalendarMonthView), int.MaxValue,BindingMode.OneWay);
        /// <summary>
        /// Defaults to Expanded, and every change goes to CalendarModeChanged, which swaps the
        /// template selector and rebuilds the grid.
        /// </summary>
        public static readonly BindableProperty ModeProperty = BindableProperty.Create(nameof(Mode), typeof(eCalendarMonthMode), typeof(CalendarMonthView), eCalendarMonthMode.Expanded, propertyChanged: CalendarModeChanged);

        public MonthDataModel Model
        {
            get => (MonthDataModel)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public ICommand ChangeMonthCommand
        {
            get => (ICommand)GetValue(ChangeMonthCommandProperty);
            set => SetValue(ChangeMonthCommandProperty, value);
        }

        public ICommand ChangeYearCommand
        {
            get => (ICommand)GetValue(ChangeYearCommandProperty);
            set => SetValue(ChangeYearCommandProperty, value);
        }

        public ICommand SelectedDayCommand
        {
            get => (ICommand)GetValue(SelectedDayCommandProperty);
            set => SetValue(SelectedDayCommandProperty, value);
        }

        public DayDataModel SelectedDay
        {
            get => (DayDataModel)GetValue(SelectedDayProperty);
            set => SetValue(SelectedDayProperty, value);
        }

        public int MaxNumberOfDayEventsToDisplay
        {
            get => (int)GetValue(MaxNumberOfDayEventsToDisplayProperty);
            set => SetValue(MaxNumberOfDayEventsToDisplayProperty, value);
        }

        public eCalendarMonthMode Mode
        { 
            get => (eCalendarMonthMode)GetValue(ModeProperty);
            set => SetValue(ModeProperty, value);
        }

        public CalendarMonthView()
		{
			InitializeComponent();

			// Assigning SelectedDay can fire two-way bindings, and DaySelected runs
			// SelectedDayCommand; the flag stops either of them from re-entering this body.
			_selectedCommand = new Command<DayDataModel>(item =>
			{
				if (!_disabledCommand)
				{
					_disabledCommand = true;
					SelectedDay = item;
                    DaySelected();
                    _disabledCommand = false;
				}
			});

			SetWeekDayLabelTexts();

            // Mode still holds its default here, so this normally picks DayTemplateSelector; later
            // Mode changes are handled in CalendarModeChanged.
            ItemTemplate = Mode == eCalendarMonthMode.Compact ? new CompactDayModeTemplateSelector() : (DataTemplate)new DayTemplateSelector();
        }

        /// <summary>
        /// Labels the seven header columns with short day names in the culture from settings,
        /// starting at that culture's first day of the week.
        /// </summary>
        void SetWeekDayLabelTexts()
        {
            CultureInfo culture = new CultureInfo(TMSettings.UsuarioSettings.IDIOMA);
			int firstDayOfWeek = (int) culture.DateTimeFormat.FirstDayOfWeek;

			DateTime iterator = DateTime.Today.Date;
			// Example: today is Wednesday (3) and the culture starts on Monday (1), so the offset
			// 1-3 = -2 gives Monday; each following label adds one more day, ending with Sunday at
			// +6.
			dayWeek1.Text = iterator.AddDays(firstDayOfWeek - (int) iterator.DayOfWeek).ToString("ddd",culture);

			iterator = DateTime.Today.Date;
			dayWeek2.Text = iterator.AddDays(firstDayOfWeek-(int)iterator.DayOfWeek+1).ToString("ddd", culture);

			iterator = DateTime.Today.Date;
			dayWeek3.Text = iterator.AddDays(firstDayOfWeek-(int)iterator.DayOfWeek+2).ToString("ddd", culture);

			iterator = DateTime.Today.Date;
			dayWeek4.Text = iterator.AddDays(firstDayOfWeek-(int)iterator.DayOfWeek+3).ToString("ddd", culture);

			iterator = DateTime.Today.Date;
			dayWeek5.Text = iterator.AddDays(firstDayOfWeek-(int)iterator.DayOfWeek+4).ToString("ddd", culture);

			iterator = DateTime.Today.Date;
			dayWeek6.Text = iterator.AddDays(firstDayOfWeek-(int)iterator.DayOfWeek+5).ToString("ddd", culture);

			iterator = DateTime.Today.Date;
            dayWeek7.Text = iterator.AddDays(firstDayOfWeek - (int)iterator.DayOfWeek + 6).ToString("ddd", culture);
        }

        void ClearGrid()
        {
            monthGrid.Children.Clear();
        }

        /// <summary>
        /// Rebuilds all cells from Model.Days; the Chronometer laps only mark each step's timing.
        /// </summary>
        void SetItems()
        {            
            using(Chronometer chrono = new Chronometer(false))
            {           
                chrono.AddTitleToResumeMessage("SetItems");

                ClearGrid();
                chrono.Lap("ClearGrid");

                // The grid is cleared before this check, so a null model or null Days leaves it
                // empty.
                if(Model == null || Model.Days == null) return;
			    SetGridSpacings();
                chrono.Lap("SetGridSpacings");
			    var count = Model.Days.Count() / NUMBER_OF_COLUMNS;
                chrono.Lap("counts");

			    for (int row = 0; row < count; row++)
			    {
				    for (int col = 0; col < NUMBER_OF_COLUMNS; col++)
				    {
					    // Row-major order: row 2, column 3 reads element 17.
					    int index = row * NUMBER_OF_COLUMNS + col;
                        chrono.Lap("index");
					    DayDataModel day = Model.Days.ElementAt(index);
					    chrono.Lap("day");
					    View view = GetItemView(day);
                        chrono.Lap("view");
					    Grid.SetRow(view, row);
					    Grid.SetColumn(view, col);
                        chrono.Lap("set row and column");
                        monthGrid.Children.Add(view);
					    chrono.Lap("Add");
				    }
			    }
            }
		}

		/// <summary>
		/// Rebuilds the grid definitions from the current Model.Days, which must be non-null: seven
		/// equal star columns, plus one row per week.
		/// </summary>
		void SetGridSpacings()
		{
			var count = Model.Days.Count() / NUMBER_OF_COLUMNS;
			monthGrid.ColumnDefinitions = new ColumnDefinitionCollection();
			for (int i = 0; i < NUMBER_OF_COLUMNS; i++)
			{
				monthGrid.ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)});
			}
			monthGrid.RowDefinitions = new RowDefinitionCollection();
			for (int i = 0; i < count; i++)
			{
                // In Compact mode, rows get a fixed height taken from the main page height after
                // subtracting a reserved area that grows with the page size. For 5 rows: a height
                // of 350 gives (350-170)/5 = 36, 500 gives (500-240)/5 = 52, and 700 gives
                // (700-310)/5 = 78.
                if (Mode == eCalendarMonthMode.Compact)
                {
                    double contentHeight = Application.Current.MainPage.Height;
                    double rowHeight = 0d;
                    int rowHeightCorrection = 70;
                    if (contentHeight < 400)
                    {
                        rowHeight = (contentHeight - (100 + rowHeightCorrection)) / count;
                    }
                    else if (contentHeight < 600)
                    {
                        rowHeight = (contentHeight - (100 + rowHeightCorrection * 2)) / count;
                    }
                    else
                    {
                        rowHeight = (contentHeight - (100 + rowHeightCorrection * 3)) / count;
                    }
                    monthGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(rowHeight, GridUnitType.Absolute) });
                }
                else
                {
                    // In Expanded mode, rows share the available height equally.
                    monthGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                }				
			}
		}

		/// <summary>
		/// Builds one cell: ItemTemplate must be a DataTemplateSelector whose chosen template
		/// creates a ViewCell, and that cell's View is what the grid receives.
		/// </summary>
		private View GetItemView(DayDataModel item)
		{
            View view = null;

            using(Chronometer chrono= new Chronometer(false))
            {
                chrono.AddTitleToResumeMessage("GetItemView");
			
                var viewCell = ((ItemTemplate as DataTemplateSelector).SelectTemplate(item, null).CreateContent() as ViewCell);
                chrono.Lap("content");
			    view = viewCell.View;
                chrono.Lap("view");
			
			    if (Mode == eCalendarMonthMode.Expanded)
			    {
                    // Only templates containing an element named eventsStack get the event limit
                    // and ellipsis; others are left untouched.
                    var eventsStack = view.FindByName<ExtendedStackLayout>("eventsStack");
                    if(eventsStack != null)
                    {
                        eventsStack.MaxNumberOfItemsToDisplay = MaxNumberOfDayEventsToDisplay;
                        eventsStack.ShowElipsisIfExceedsNumber = true;
                    }                    
			    }
                chrono.Lap("Mode");

			    // Both the cell and its view are bound to the day, so bindings resolve whichever
			    // element the template uses as the root.
			    viewCell.BindingContext = item;
                chrono.Lap("ViewCell");
                view.BindingContext = item;
                chrono.Lap("BindingContext");
			    // Only days in the model's month get a tap gesture, so padding days from adjacent
			    // months cannot be selected; only Month is compared, not Year.
			    if (item.Date.Month == Model.Date.Month)
                {
                    var gesture = new TapGestureRecognizer
                    {
                        Command = _selectedCommand,
                        CommandParameter = item
                    };
                    chrono.Lap("gesture");
                    AddGesture(view, gesture);
                    chrono.Lap("AddGesture");
                }
			
            }
		    return view;
		}

		/// <summary>
		/// Attaches the same recognizer to the view and, recursively, to every child of
		/// Layout&lt;View&gt; containers, so taps on inner controls also select the day.
		/// </summary>
		private void AddGesture(View view, TapGestureRecognizer gesture)
		{
			view.GestureRecognizers.Add(gesture);
			var layout = view as Layout<View>;
			if (layout == null)
			{
				return;
			}
			foreach (var child in layout.Children)
			{
				AddGesture(child, gesture);
			}
		}


		/// <summary>
		/// A null model clears the grid. A model whose Days is empty updates the header but does
		/// not rebuild, so the previous cells stay in place.
		/// </summary>
		private static void ModelChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var instance = (CalendarMonthView)bindable;
			if(newValue != null)
            {
                instance.monthHeader.Text = (newValue as MonthDataModel).MonthHeader;
				if (((newValue as MonthDataModel).Days).Any())
				{
					instance.SetItems();
				}
			}
			else
			{
				instance.ClearGrid();
			}
		}

        /// <summary>
        /// Mode is an enum, so newValue arrives boxed and this branch runs on every change,
        /// rebuilding the grid with the new template selector.
        /// </summary>
        private static void CalendarModeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var instance = (CalendarMonthView)bindable;
            if (newValue != null)
            {
                instance.ItemTemplate = instance.Mode == eCalendarMonthMode.Compact ? new CompactDayModeTemplateSelector() : (DataTemplate)new DayTemplateSelector();
                instance.SetItems();
            }            
        }
        

        #region events
		private void PreviousMonth_Tapped(object sender, EventArgs e)
		{
			ChangeMonth(-1);
		}

		private void NextMonth_Tapped(object sender, EventArgs e)
		{
			ChangeMonth(+1);
		}

		/// <summary>
		/// Runs ChangeYearCommand only if MainPage is a NavigationPage, or a FlyoutPage whose
		/// Detail is one; otherwise it throws. The check is skipped when the command is missing or
		/// cannot execute.
		/// </summary>
		private void YearTapped(object sender, EventArgs e)
		{
            if (ChangeYearCommand != null && ChangeYearCommand.CanExecute(null))
            {
                var mainPage = Xamarin.Forms.Application.Current.MainPage;
                bool flag = false;
                if (mainPage is FlyoutPage)
                {
                    if (!(((FlyoutPage)mainPage).Detail is NavigationPage))
                    {                        
                        flag = true;                        
                    }                    
                }
                else if(!(mainPage is NavigationPage))
                {
                    flag = true;
                }

                if (flag)
                {
                    throw new Exception("In order to change the year, CalendarMonthView must be enclosed in a NavigationPage");
                }

                ChangeYearCommand.Execute(null);
            }     
		}

		/// <summary>
		/// The offset (-1 for previous, +1 for next) is passed both to CanExecute and to Execute.
		/// </summary>
		private void ChangeMonth(int offset)
		{
            if (ChangeMonthCommand != null && ChangeMonthCommand.CanExecute(offset))
            {
                ChangeMonthCommand.Execute(offset);
            }					
        }

        /// <summary>
        /// Only Compact mode uses absolute row heights, so only that mode recomputes them here, and
        /// only when the width changes; a change in height alone is ignored.
        /// </summary>
        private void GridMonth_SizeChanged(object sender, EventArgs e)
        {
            var grid = sender as Grid;
            if(grid.Width > 0 && grid.Height  > 0 && Mode == eCalendarMonthMode.Compact)
            {
                if (_width != grid.Width)
                {
                    _width = grid.Width;
                    _rowHeight = grid.Height;
                    SetGridSpacings();
                }
            }
            
        }
        #endregion

        #region events methods

        private void DaySelected()
        {
            if (SelectedDay == null) return;
			SetSelectedItems();
		}

		/// <summary>
		/// Matching uses the Day property alone, not Date, so every entry whose Day equals the
		/// selected day's Day is flagged Selected, and all others are cleared.
		/// </summary>
		private void SetSelectedItems()
		{
			foreach (var day in Model.Days)
			{
				day.Selected = SelectedDay.Day == day.Day;
			}

            if (SelectedDayCommand != null && SelectedDayCommand.CanExecute(SelectedDay))
            {
                SelectedDayCommand.Execute(SelectedDay);
            }			
        }
        #endregion
    }
}
