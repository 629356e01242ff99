/*
 * Attribute holding a free-text description for a field, set only through its constructor and
 * allowed once per field.
 */
using System;

namespace TempoMobile.WebClient.PCL.Attributes
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public class DescriptionAttribute : Attribute
	{
		public string Description { get; private set; }

		public DescriptionAttribute(string description)
		{
			Description = description;
		}
	}
}
