/*
 * Attribute that stores one integer position, at most once per field such as an enum member, set
 * only by its constructor.
 */
using System;

namespace TempoMobile.WebClient.PCL.Attributes
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public class TabPositionAnnotationStateFilterAttribute : Attribute
	{
		public int Position { get; private set; }

		public TabPositionAnnotationStateFilterAttribute(int position)
		{
			Position = position;
		}
	}
}
