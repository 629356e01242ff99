/*
 * Builds a three-tab page in which each tab is a ContentPage wrapping one PersonListView in a
 * filling Grid. The three lists differ only in their first and fourth string arguments. Titles,
 * tab labels and the CurrentPageChangedCommand are all data bindings, so the child pages and list
 * views resolve them against the BindingContext they inherit from this page. Tabs appear in the
 * order the pages are added to Children at the end of the constructor.
 */
using TempoMobile.Controls;
using TempoMobile.Core.Models;
using FenveRix.Extensions;
using Xamarin.Forms;
using FenveRix.Controls;
using FenveRix.Helpers;
using TempoMobile.Core;

namespace TempoMobile.Views.EquipoBloc
{
	public class BlocTabbedPage : ExtendedTabbedPage
	{
		public BlocTabbedPage ()
		{
			this.SetBinding (Page.TitleProperty, "Title");
			// Tab switches are forwarded to the bound command, so the view model can react to
			// which tab is selected.
			this.SetBinding (ExtendedTabbedPage.CurrentPageChangedCommandProperty, "CurrentPageChangedCommand");

			PersonListView allalllistView = new PersonListView(ListViewCachingStrategy.RecycleElement,
				"AllPersons",
				"SinPersonas",
				"bloc",
				"IsActiveAllPersons",
				"Total"
			);

			PersonListView presentlistView = new PersonListView(ListViewCachingStrategy.RecycleElement,
				"PresentPersons",
				"SinPersonas",
				"bloc",
				"IsActivePresentPersons",
				"Total"
			);

			PersonListView absentlistView = new PersonListView(ListViewCachingStrategy.RecycleElement,
				"AbsentPersons",
				"SinPersonas",
				"bloc",
				"IsActiveAbsentPersons",
				"Total"
			);

			// Each tab page gets its bound label and its icon here; the two blocks below repeat
			// the same pattern for the present and absent lists.
			ContentPage page = new ContentPage();
			page.SetBinding (Page.TitleProperty, "AllPersonsTabLabel");
			page.Icon = "equipo.png";

			// FillAndExpand on both axes lets the list take the whole tab area.
			Grid gridPage = new Grid ();
			gridPage.VerticalOptions = LayoutOptions.FillAndExpand;
			gridPage.HorizontalOptions = LayoutOptions.FillAndExpand;
			gridPage.Children.Add (allalllistView);

			page.Content = gridPage;

			ContentPage page1 = new ContentPage();
			page1.SetBinding (Page.TitleProperty, "PresentPersonsTabLabel");
			page1.Icon = "equipopresente.png";

			Grid gridPage1 = new Grid ();
			gridPage1.VerticalOptions = LayoutOptions.FillAndExpand;
			gridPage1.HorizontalOptions = LayoutOptions.FillAndExpand;
			gridPage1.Children.Add (presentlistView);

			page1.Content = gridPage1;

			ContentPage page2 = new ContentPage();
			page2.SetBinding (Page.TitleProperty, "AbsentPersonsTabLabel");
			page2.Icon = "equipoausente.png";

			Grid gridPage2 = new Grid ();
			gridPage2.VerticalOptions = LayoutOptions.FillAndExpand;
			gridPage2.HorizontalOptions = LayoutOptions.FillAndExpand;
			gridPage2.Children.Add(absentlistView);

			page2.Content = gridPage2;

			// The add order fixes the tab order: all persons first, then present, then absent.
			Children.Add(page);
			Children.Add(page1);
			Children.Add(page2);
		}

		StackLayout GetViewSinPersonas()
		{
			Image imgSinPersonas = new Image
			{
				HeightRequest = 120,
				WidthRequest = 120,
				Aspect = Aspect.AspectFit,
				Source = ImageSource.FromResource("bloc"),
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};

			Label lblLabelSinPersonas = new Label
			{
				FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label)),
				TextColor = ColorExtensions.TextColor(),
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.End,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Text = TMSettings.Textos.SIN_PERSONAS_FILTRO
			};
			lblLabelSinPersonas.SetBinding(Label.TextProperty, "LabelSinPersonas");

			StackLayout stackView = new StackLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Vertical,
				Spacing = 30,
				Padding = new Thickness (30, 30),
				Children = {
					imgSinPersonas,
					lblLabelSinPersonas
				}
			};

			return stackView;
		}
	}
}
