/*
 * Builds a Grid that hosts a PagedListView, an optional SearchBar above it, an optional footer
 * below it and a no-results panel. All of their content is wired by bindings to property names
 * that the subclass passes in. The constructor calls the subclass hooks GetDataTemplate, RowHeight
 * and GetFooter, then places the children in rows that depend on withSearch and on whether a
 * footer exists. Search text flows from the SearchBar events through PerformSearch into
 * ServerSearch. ServerSearch runs the bound SearchCommand only when the old/new text pair differs
 * from the one given in the previous call.
 */
using System;
using FenveRix.Controls;
using FenveRix.Converters;
using FenveRix.Extensions;
using TempoMobile.Core;
using Xamarin.Forms;
namespace TempoMobile.Controls
{
	public abstract class BaseValidationsListView : Grid
	{
		/// <summary>
		/// The no-results panel's IsVisible is bound to the no-results property, and the list's
		/// IsVisible is bound to the same property through NegateConverter.
		/// </summary>
		View _noResultsView;
		string _imageNoResults;
		/// <summary>
		/// The text pair from the last ServerSearch call, kept so that a repeated call with
		/// identical arguments can be skipped.
		/// </summary>
		string _oldValue, _newValue;

		/// <summary>
		/// Gets the data template.
		/// </summary>
		/// <returns>The data template.</returns>
		protected abstract DataTemplate GetDataTemplate();

		/// <summary>
		/// Read inside the base constructor, so an override must not rely on fields that the
		/// subclass constructor sets.
		/// </summary>
		protected virtual int RowHeight { get { return 60; } }

		/// <summary>
		/// Initializes a new instance of the <see cref="TempoMobile.Controls.BaseValidationsListView"/> class.
		/// </summary>
		/// <param name="itemsSourcePropertyName">Items source property name.</param>
		/// <param name="noResultsPropertyName">No results property name.</param>
		/// <param name="imageNoResults">Image no results.</param>
		/// <param name="isActivePropertyName">Is active property name.</param>
		/// <param name="totalPropertyName">Total property name.</param>
		/// <param name="withSearch">If set to <c>true</c> with search.</param>
		/// <param name="allowFooterVisibility">Allow footer visibility.</param>
		public BaseValidationsListView(string itemsSourcePropertyName, string noResultsPropertyName, string imageNoResults, string isActivePropertyName, string totalPropertyName, bool withSearch = false, bool allowFooterVisibility = true)
		{
			ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } };
			RowSpacing = 0;
			VerticalOptions = LayoutOptions.FillAndExpand;
			HorizontalOptions = LayoutOptions.FillAndExpand;

			// Must be stored before GetNoResultView runs further down, because that method reads
			// it for the image source.
			_imageNoResults = imageNoResults;

			var ListView = new PagedListView
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
			};
			ListView.SetBinding(PagedListView.IsActiveProperty, isActivePropertyName);
			ListView.SetBinding(PagedListView.ItemsSourceProperty, itemsSourcePropertyName);
			ListView.SetBinding(PagedListView.SelectedItemProperty, "SelectedItem", BindingMode.TwoWay);
			ListView.SetBinding(PagedListView.IsActiveProperty, isActivePropertyName);
			ListView.SetBinding(PagedListView.IsActiveProperty, isActivePropertyName);
			ListView.SetBinding(PagedListView.LoadMoreCommandProperty, "LoadMoreAnnotationsCommand");
			ListView.SetBinding(PagedListView.IsUpdatingListProperty, "UpdatingList");
			ListView.SetBinding(PagedListView.TotalProperty, totalPropertyName);

			// GetDataTemplate is called here, before the subclass constructor body has run.
			ListView.ItemTemplate = GetDataTemplate();
			// Clears the selection right after a row is picked, so the same row can be tapped
			// again. The reset raises ItemSelected again with null, which the null check ignores.
			// Because SelectedItem is bound TwoWay, the bound property receives the item and then
			// null.
			ListView.ItemSelected += (sender, e) => 
			{
				if (e.SelectedItem == null) return;
				((ListView)sender).SelectedItem = null;
			};

			ListView.RowHeight = RowHeight;

			_noResultsView = GetNoResultView();

			// Example: with search and a footer the rows are 50, star and Auto; without search and
			// without a footer there is a single star row.
			var rows = new RowDefinitionCollection();
			if (withSearch)
				rows.Add(new RowDefinition { Height = new GridLength(50) });
			rows.Add(new RowDefinition { Height = GridLength.Star });

			var footerView = GetFooter(allowFooterVisibility);
			if (footerView != null)
				rows.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

			RowDefinitions = rows;

			// With search the list starts at row 1. When a footer exists, the no-results panel
			// spans rows 1 to 2, so it also covers the footer.
			if (withSearch)
			{
				var SearchBar = new SearchBar
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					HeightRequest = 50
				};

				SearchBar.SetBinding(SearchBar.TextProperty, new Binding("SearchText", BindingMode.OneWay));
				SearchBar.SetBinding(SearchBar.SearchCommandProperty, "SearchCommand");
				SearchBar.SetBinding(SearchBar.SearchCommandParameterProperty, new Binding("Text", source: SearchBar));
				SearchBar.SetBinding(SearchBar.PlaceholderProperty, "SearchPlaceHolder");

				SearchBar.PlaceholderColor = Color.Gray.Lighter();

				SearchBar.TextChanged += TextChanged;
				SearchBar.SearchButtonPressed += SearchButtonPressed;
				SearchBar.TextColor = ColorExtensions.TextColor();
				SearchBar.FontSize = 14;

				Children.Add(SearchBar, 0, 1, 0, 1);
				Children.Add(ListView, 0, 1, 1, 2);
				if (footerView != null)
				{
					Children.Add(footerView, 0, 1, 2, 3);
					Children.Add(_noResultsView, 0, 1, 1, 3);
				}
				else
				{
					Children.Add(_noResultsView, 0, 1, 1, 2);
				}
			}
			else
			{
				// Without search, the list and the no-results panel both go into row 0, with the
				// panel layered over the list; the footer, if any, takes row 1.
				Children.Add(ListView);
				Children.Add(_noResultsView);
				if (footerView != null)
					Children.Add(footerView, 0, 1, 1, 2);
			}

			BackgroundColor = ColorExtensions.BackGroundColor();

			_noResultsView.SetBinding(IsVisibleProperty, noResultsPropertyName);
			ListView.SetBinding(IsVisibleProperty, noResultsPropertyName, BindingMode.OneWay, new NegateConverter());
		}

		void PerformSearch(SearchBar searchBar, string oldTextValue, string newTextValueText)
		{
			// Only a change from non-empty to empty text (clearing the box) searches. For example,
			// "ab" to "" searches with "", while "a" to "ab" does nothing.
			if (!string.IsNullOrEmpty(oldTextValue) && string.IsNullOrEmpty(newTextValueText))
			{
				ServerSearch(searchBar, oldTextValue, newTextValueText);
				searchBar.Unfocus();
			}
		}

		public void ServerSearch(SearchBar searchBar, string oldTextValue, string newTextValueText)
		{
			// The button path always passes an empty old value, so pressing search twice with the
			// same text does nothing the second time.
			if (oldTextValue == _oldValue && newTextValueText == _newValue)
			{
				return;
			}

			_oldValue = oldTextValue;
			_newValue = newTextValueText;

			var command = searchBar.SearchCommand;
			if (command != null)
			{
				// The command receives the new text, which is empty when the search came from
				// clearing the box.
				command.Execute(newTextValueText);
			}

		}

		/// <summary>
		/// Null means no footer row is added. Like the other hooks, this is called from the
		/// constructor.
		/// </summary>
		protected virtual View GetFooter(bool allowFooterVisibility)
		{
			return null;
		}

		View GetNoResultView()
		{
			var image = new Image
			{
				HeightRequest = 120,
				WidthRequest = 120,
				Aspect = Aspect.AspectFit,
				Source = ImageSource.FromResource(_imageNoResults),
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};
			var labelNoResults = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				TextColor = ColorExtensions.TextColor(),
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.End,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Text = TMSettings.Textos.SIN_SOLICITUDES_FILTRO
			};

			// The binding replaces the default text once a binding context supplies
			// LabelSinAnotaciones.
			labelNoResults.SetBinding(Label.TextProperty, "LabelSinAnotaciones");

			var layout = new StackLayout
			{
				BackgroundColor = Color.Transparent,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Vertical,
				Spacing = 30,
				Padding = new Thickness(30, 30),
				Children = { image, labelNoResults }
			};
			return layout;

		}

		void TextChanged(object sender, TextChangedEventArgs e)
		{
			PerformSearch((SearchBar)sender, e.OldTextValue, e.NewTextValue);
		}

		void SearchButtonPressed(object sender, EventArgs e)
		{
			// The old value here is always empty, so on this path duplicate detection depends only
			// on the current text.
			ServerSearch((SearchBar)sender, string.Empty, ((SearchBar)sender).Text);
		}
	}



}
