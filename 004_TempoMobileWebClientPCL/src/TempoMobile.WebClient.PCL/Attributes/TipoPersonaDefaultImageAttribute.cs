/*
 * Attribute naming the default image for a person type; with no AttributeUsage it takes the
 * default usage rules.
 */
using System;

namespace TempoMobile.WebClient.PCL.Attributes
{
	public class TipoPersonaDefaultImageAttribute: Attribute
	{
		public string Source { get; private set; }

		public TipoPersonaDefaultImageAttribute(string image)
		{
			Source = image;
		}

	}
}
