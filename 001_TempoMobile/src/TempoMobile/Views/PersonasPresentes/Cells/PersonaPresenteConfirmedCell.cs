/*
 * This is the confirmed variant of PersonaPresenteCell: it keeps the bound photo but swaps
 * Confirmar for a single Pendiente action bound to PendienteCommand.
 */
using Xamarin.Forms;
using TempoMobile.Core;

namespace TempoMobile.Views.PersonasPresentes.Cells
{
	public class PersonaPresenteConfirmedCell : PersonaPresenteCell
	{
		protected override void SetActionInCell()
		{
			MenuItem pendienteAction = new MenuItem() { Text = TMSettings.Textos.PENDIENTE };
            pendienteAction.SetBinding(MenuItem.CommandProperty, "PendienteCommand");
			ContextActions.Add(pendienteAction);
		}
	}
}
