/*
 * Holds one feature version: the numeric API version, the server assembly version threshold, and
 * the state it applies to. Instances are set only by the internal constructor, and Default yields
 * Available at version 1 and 1.0.0.0.
 */
using System;
using TempoMobile.WebClient.PCL.Enumerations;

namespace TempoMobile.WebClient.PCL.Features
{
    public class FeatureVersion
    {
        public int ApiVersion { get; private set;}
        public Version ApiAssemblyVersion { get; private set;}
        public FeatureState State { get; private set;}

        internal FeatureVersion(int version, Version apiAssemblyVersion, FeatureState type = FeatureState.Available)
        {
            ApiVersion = version;
            ApiAssemblyVersion = apiAssemblyVersion;
            State = type;
        }

        internal static FeatureVersion Default()
        {
            return new FeatureVersion(1, new Version(1,0,0,0), FeatureState.Available);
        }

    }
}
