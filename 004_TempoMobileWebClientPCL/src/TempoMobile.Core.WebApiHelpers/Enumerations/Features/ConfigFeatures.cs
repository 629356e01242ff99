/*
 * Ties the configuration read feature to its endpoint URL and its minimum API version.
 */
using TempoMobile.WebClient.PCL.Attributes;

namespace TempoMobile.Core.WebApiHelpers.Enumerations.Features
{
	public enum ConfigFeatures
	{
		[Url("api/config")]
		[FeatureVersion(2, "2.1.4.0")]
		CONFIG_GET,
	}
}
