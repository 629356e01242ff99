/*
 * Lists a month-view day event and, when bound to a deletable event, adds one destructive delete
 * menu item whose command binds to "DeleteCommand".
 */
using System.Linq;
using TempoMobile.Core;
using TempoMobile.Core.Models.Calendar.Month;
using Xamarin.Forms;

namespace TempoMobile.Calendar
{
	public partial class DayEventCell : ViewCell
	{
		public DayEventCell()
		{
			InitializeComponent();
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			// The Any check stops a cell whose binding context changes more than once from
			// collecting duplicate delete items.
			if (BindingContext is DayEventModel obj && obj.CanDelete() && !ContextActions.Any())
			{
				var deleteAction = new MenuItem
				{
					Text = TMSettings.Textos.ELIMINAR,
					IsDestructive = true
				};
				deleteAction.SetBinding(MenuItem.CommandProperty, "DeleteCommand");
				ContextActions.Add(deleteAction);
			}
		}
	}
}
