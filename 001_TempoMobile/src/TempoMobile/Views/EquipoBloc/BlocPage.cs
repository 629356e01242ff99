/*
 * Builds a page holding one PersonListView inside a Grid that fills the page. The list view gets
 * the same arguments as the first tab of BlocTabbedPage. The page title comes from a binding
 * against the page's BindingContext.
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
	public class BlocPage : ContentPage
	{
		public BlocPage ()
		{
			this.SetBinding (Page.TitleProperty, "Title");
  			this.SetBinding (Page.TitleProperty, "AllPersonsTabLabel");

			PersonListView listview = new PersonListView(ListViewCachingStrategy.RecycleElement,
				"AllPersons",
				"SinPersonas",
				"bloc",
				"IsActiveAllPersons",
				"Total"
			);
				
			Grid gridPage = new Grid ();
			gridPage.VerticalOptions = LayoutOptions.FillAndExpand;
			gridPage.HorizontalOptions = LayoutOptions.FillAndExpand;
			gridPage.Children.Add (listview);

			this.Content = gridPage;
		}
	}
}
