/*
 * Shows a searchable, paged list of present people whose cells depend on the list type chosen at
 * construction. GetDataTemplate builds a PersonaPresenteDataTemplateSelector: the Pendiente type
 * gets the plain cells, and every other type gets the Confirmed variants. The selector then
 * matches each item to a cell by its person kind. The constructor wires server search, paging and
 * the no-results view by binding name, then calls UpdateTemplate.
 */
using Xamarin.Forms;
using TempoMobile.Models.PersonasPresentes;
using TempoMobile.Views.Base;
using TempoMobile.Enumerations;
using TempoMobile.WebClient.PCL.Enumerations;
using TempoMobile.Core;

namespace TempoMobile.Controls
{
	public class PersonasPresentesListView : BaseSearchListView<PersonaPresente>
	{
		#region Variables Privadas

		/// <summary>
		/// Set once in the constructor and read by GetDataTemplate to choose between the plain and
		/// Confirmed cell sets.
		/// </summary>
		PersonaPresenteListViewType _typeListView;

		#endregion

		public PersonasPresentesListView(ListViewCachingStrategy strategy, string itemsSourcePropertyName, string noResultsPropertyName, string imageNoResult, string isActivePropertyName, string totalPropertyName, PersonaPresenteListViewType typeListView) : base(strategy, itemsSourcePropertyName, imageNoResult, isActivePropertyName, totalPropertyName, new string[]{
			"Nombre",
			"Apellidos",
			"Departamento"
		})
		{
			// Stored before UpdateTemplate is called, because the selector that GetDataTemplate
			// builds depends on it.
			_typeListView = typeListView;
			VerticalOptions = LayoutOptions.FillAndExpand;
			HorizontalOptions = LayoutOptions.FillAndExpand;
			SetServerSearch("ServerSearchCommand");
			SetPagedListView("LoadMorePersonasCommand", "UpdatingList");
			SetNoResultsView(noResultsPropertyName);
			UpdateTemplate();
		}

		/// <summary>
		/// Gets the data template.
		/// </summary>
		/// <returns>The data template.</returns>
		public override DataTemplate GetDataTemplate()
		{
			PersonaPresenteDataTemplateSelector selector = null;
			// Example: a Visita item gets PersonaVisitaCell when the type is Pendiente, and
			// PersonaVisitaConfirmedCell for any other type.
			if (_typeListView == PersonaPresenteListViewType.Pendiente)
			{
				selector = new PersonaPresenteDataTemplateSelector
				{
					PersonaTemplate = new DataTemplate(typeof(Views.PersonasPresentes.Cells.PersonaPresenteCell)),
					PersonaExternaTemplate = new DataTemplate(typeof(Views.PersonasPresentes.Cells.PersonaExternaCell)),
					PersonaVisitaTemplate = new DataTemplate(typeof(Views.PersonasPresentes.Cells.PersonaVisitaCell))
				};
			}
			else
			{
				selector = new PersonaPresenteDataTemplateSelector
				{
					PersonaTemplate = new DataTemplate(typeof(Views.PersonasPresentes.Cells.PersonaPresenteConfirmedCell)),
					PersonaExternaTemplate = new DataTemplate(typeof(Views.PersonasPresentes.Cells.PersonaExternaConfirmedCell)),
					PersonaVisitaTemplate = new DataTemplate(typeof(Views.PersonasPresentes.Cells.PersonaVisitaConfirmedCell))
				};
			}
			return selector;
		}
	}
}
