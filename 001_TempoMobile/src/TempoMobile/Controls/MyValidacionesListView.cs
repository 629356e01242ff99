/*
 * Renders every row of the validations list with MyValidationsCell and forwards all constructor
 * arguments to the base. Since GetFooter is not overridden, no footer row is added.
 */
using TempoMobile.Views.Anotaciones;
using Xamarin.Forms;

namespace TempoMobile.Controls
{
	public class MyValidationsListView : BaseValidationsListView
	{
		public MyValidationsListView(string itemsSourcePropertyName, string noResultsPropertyName, string imageNoResults, string isActivePropertyName, string totalPropertyName, bool withSearch = false) :
		base(itemsSourcePropertyName, noResultsPropertyName, imageNoResults, isActivePropertyName, totalPropertyName, withSearch)
		{
		}

		protected override DataTemplate GetDataTemplate()
		{
			return new DataTemplate(typeof(MyValidationsCell));
		}
	}
}
