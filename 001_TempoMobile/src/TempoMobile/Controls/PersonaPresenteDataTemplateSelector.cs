/*
 * Picks one of three cell templates for each present-person item according to its TipoPersona.
 */
using System;
using TempoMobile.WebClient.PCL.Enumerations;
using Xamarin.Forms;
namespace TempoMobile.Controls
{
	public class PersonaPresenteDataTemplateSelector : DataTemplateSelector
	{
		public DataTemplate PersonaTemplate { get; set; }
		public DataTemplate PersonaExternaTemplate { get; set; }
		public DataTemplate PersonaVisitaTemplate { get; set; }

		protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
		{
			DataTemplate plantilla = null;
			// The cast fails for any item that is not a PersonaPresente. An unknown TipoPersona
			// throws ArgumentException, and a template property that was never assigned yields
			// null.
			var tipo = ((Models.PersonasPresentes.PersonaPresente)item).TipoPersona;
			switch (tipo)
			{
				case eTipoPersona.Persona: plantilla = PersonaTemplate; break;
				case eTipoPersona.Visita: plantilla = PersonaVisitaTemplate; break;
				case eTipoPersona.Externo: plantilla = PersonaExternaTemplate; break;
				default: throw new ArgumentException($"Tipo de persona: {tipo} desconocido");
			} 
			return plantilla;
		}
	}
}
