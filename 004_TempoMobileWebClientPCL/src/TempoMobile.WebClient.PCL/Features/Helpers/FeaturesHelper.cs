/*
 * Checks that every given enum member's FeatureVersion ApiVersion is at most the supplied API
 * version. Members without that attribute, and an empty list, count as available.
 */
using System;
using TempoMobile.WebClient.PCL.Attributes;
using TempoMobile.WebClient.PCL.Extensions;

namespace TempoMobile.WebClient.PCL.Features.Helpers
{
    public class FeaturesHelper
    {
        public static bool AvailableFeature(int apiVersion, params Enum[] enumerations)
        {
            bool ret = true;

            foreach (Enum e in enumerations)
            {
                if (e.HasAttribute<FeatureVersionAttribute>())
                {
                    int minVersion = e.GetAttribute<FeatureVersionAttribute>().VersionInfo.ApiVersion;
                    // Once false, the result stays false. An apiVersion of 2 against a required 3
                    // gives false.
                    ret = ret && !(minVersion > apiVersion);
                }
            }

            return ret;
        }
    }
}
