/*
 * Marker attribute with no data; its presence on a field is the only signal it carries.
 */
using System;

namespace TempoMobile.WebClient.PCL.Attributes
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public class EstadoPendienteAttribute : Attribute
	{
		public EstadoPendienteAttribute()
		{
		}
	}
}
