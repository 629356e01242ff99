/*
 * Sets up a searchable, paged person list with PersonListViewCell rows, passing Nombre, Apellidos
 * and Departamento to the base as an array.
 */
using Xamarin.Forms;
using TempoMobile.Views.Base;
using TempoMobile.Models.Equipo;

namespace TempoMobile.Controls
{
	public class PersonListView : BaseSearchListView<Persona>
	{
		public PersonListView(ListViewCachingStrategy strategy, string itemsSourcePropertyName, string noResultsPropertyName, string imageNoResult, string isActivePropertyName, string totalPropertyName) : base(strategy, itemsSourcePropertyName, imageNoResult, isActivePropertyName, totalPropertyName, new string[]{
			"Nombre",
			"Apellidos",
			"Departamento"
		})
		{
			VerticalOptions = LayoutOptions.FillAndExpand;
			HorizontalOptions = LayoutOptions.FillAndExpand;
			// These set-up calls bind by name, so the view model must expose ServerSearchCommand,
			// LoadMorePersonasCommand and UpdatingList.
			SetServerSearch("ServerSearchCommand");
			SetPagedListView("LoadMorePersonasCommand", "UpdatingList");
			SetNoResultsView(noResultsPropertyName);
		}

		/// <summary>
		/// Gets the data template.
		/// </summary>
		/// <returns>The data template.</returns>
		public override DataTemplate GetDataTemplate()
		{
			return new DataTemplate(typeof(Views.EquipoBloc.Cells.PersonListViewCell));
		}
	}
}
