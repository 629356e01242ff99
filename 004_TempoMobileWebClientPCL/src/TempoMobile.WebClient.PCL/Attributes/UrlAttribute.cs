/*
 * Attribute holding the relative endpoint URL for a feature field, allowed once per field.
 */
using System;

namespace TempoMobile.WebClient.PCL.Attributes
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public class UrlAttribute : Attribute
	{
		public string Url { get; private set; }

		public UrlAttribute(string url)
		{
			Url = url;
		}
	}
}
