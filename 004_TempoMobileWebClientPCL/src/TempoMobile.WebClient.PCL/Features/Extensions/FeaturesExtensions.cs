/*
 * Reads a feature enum member's attributes into a FeatureConfiguration, optionally limited to
 * versions a given server reaches. It also derives the feature's state for a server from the Break
 * and Available entries.
 */
using System;
using System.Linq;
using TempoMobile.WebClient.PCL.Attributes;
using TempoMobile.WebClient.PCL.Enumerations;
using TempoMobile.WebClient.PCL.Extensions;
using TempoMobile.WebClient.PCL.Features.Config;

namespace TempoMobile.WebClient.PCL.Features.Extensions
{
    public static class FeaturesExtensions
    {

        public static FeatureConfiguration GetConfiguration(this Enum value)
        {
            var urlAttr = value.GetAttribute<UrlAttribute>();
            var versionAttrs = value.GetAttributes<FeatureVersionAttribute>();

            return new FeatureConfiguration(urlAttr, versionAttrs);
        }

        public static FeatureConfiguration GetConfiguration(this Enum value, Version serverVersion)
        {
            var urlAttr = value.GetAttribute<UrlAttribute>();
            // Keeps only versions the server's assembly version reaches, so ApiVersion becomes the
            // highest usable on that server. If none pass, only the default Available entry at
            // ApiVersion 1 remains.
            var versionAttrs = value.GetAttributes<FeatureVersionAttribute>().ToList().Where(s => s.VersionInfo.ApiAssemblyVersion <= serverVersion);

            return new FeatureConfiguration(urlAttr, versionAttrs);
        }

        public static FeatureState GetState(this Enum value, Version serverVersion)
        {
            FeatureState state = FeatureState.NotAvailable;
            // Uses the unfiltered configuration so the Break and Available thresholds are compared
            // against the server directly.
            var config = value.GetConfiguration();

            if (config.FeaturesVersionsInfo.ContainsKey(FeatureState.Break))
            {
                var assemblyVersion = config.FeaturesVersionsInfo[FeatureState.Break].ApiAssemblyVersion;
                // Any server below the Break version is Break: with Break at 3.0, servers at 2.5
                // and at 1.5 both give Break.
                if (serverVersion < assemblyVersion)
                    state = FeatureState.Break;
            }

            if (state != FeatureState.Break)
            {
                // Available is always present because FeatureConfiguration adds a default. With
                // Available at 2.0, a server at 3.1 gives Available and one at 1.5 gives
                // NotAvailable.
                var assemblyVersion = config.FeaturesVersionsInfo[FeatureState.Available].ApiAssemblyVersion;
                state = serverVersion < assemblyVersion ? FeatureState.NotAvailable : FeatureState.Available;
            }

            return state;
        }

    }
}
