/*
 * Attribute stating from which feature version and API assembly version a field is available, with
 * an optional state; several can be stacked on one field.
 */
using System;
using TempoMobile.WebClient.PCL.Enumerations;
using TempoMobile.WebClient.PCL.Features;

namespace TempoMobile.WebClient.PCL.Attributes
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class FeatureVersionAttribute : Attribute
	{
		public FeatureVersion VersionInfo { get; private set; }

		public FeatureVersionAttribute(int version, string apiAssemblyVersion, FeatureState state = FeatureState.Available)
		{
			// System.Version parsing throws on malformed text, so a bad string fails when the
			// attribute is read through reflection.
			var asm = new Version(apiAssemblyVersion);
			VersionInfo = new FeatureVersion(version, asm, state);
		}
	}
}
