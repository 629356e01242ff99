/*
 * This is the confirmed variant of PersonaExternaCell; its context menu holds only a Pendiente
 * action bound to PendienteCommand, in place of the base Confirmar action.
 */
using TempoMobile.Core;
using Xamarin.Forms;

namespace TempoMobile.Views.PersonasPresentes.Cells
{
	public class PersonaExternaConfirmedCell : PersonaExternaCell
	{
		protected override void SetActionInCell()
		{
			MenuItem pendienteAction = new MenuItem() { Text = TMSettings.Textos.PENDIENTE};
            pendienteAction.SetBinding(MenuItem.CommandProperty, "PendienteCommand");
			ContextActions.Add(pendienteAction);
		}
	}
}
