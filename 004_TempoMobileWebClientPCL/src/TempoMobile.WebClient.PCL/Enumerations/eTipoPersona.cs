/*
 * Person types, each tagged with the name of its default image through TipoPersonaDefaultImage.
 */
using TempoMobile.WebClient.PCL.Attributes;

namespace TempoMobile.WebClient.PCL.Enumerations
{
	public enum eTipoPersona
	{
		[TipoPersonaDefaultImage("user_blue")]
		Persona = 0,
		[TipoPersonaDefaultImage("persona_visita")]
		Visita = 1,
		[TipoPersonaDefaultImage("persona_externa")]
		Externo = 2
	}
}
