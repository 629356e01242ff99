/*
 * Builds the endpoint settings for one feature from its Url attribute and its FeatureVersion
 * attributes. One FeatureVersion is kept per state, with the highest assembly version winning, and
 * an Available entry at version 1 is added when none was given. ApiVersion is computed from the
 * stored entries after they are loaded. The Url can then be formatted and extended in place
 * through the chained builder methods.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TempoMobile.WebClient.PCL.Attributes;
using TempoMobile.WebClient.PCL.Enumerations;

namespace TempoMobile.WebClient.PCL.Features.Config
{
    public class FeatureConfiguration
    {
        /// <summary>
        /// Keyed by state, so each state holds at most one FeatureVersion. GetState relies on the
        /// Available key always being present.
        /// </summary>
        private readonly Dictionary<FeatureState, FeatureVersion> _featuresVersionsInfo = new Dictionary<FeatureState, FeatureVersion>();

        public string Url { get; private set; }
        public int ApiVersion { get; private set; }
        public ReadOnlyDictionary<FeatureState, FeatureVersion> FeaturesVersionsInfo
        {
            // Wraps the live dictionary in a new read-only view on every read.
            get { return new ReadOnlyDictionary<FeatureState, FeatureVersion>(_featuresVersionsInfo); }
        }

        public FeatureConfiguration(UrlAttribute urlAttr, IEnumerable<FeatureVersionAttribute> versionAttrs = null)
        {
            if (urlAttr == null) throw new ArgumentNullException(nameof(urlAttr));
            LoadFeatureVersionsConfigurations(versionAttrs);

            Url = urlAttr.Url;
            // Must run after loading, which guarantees at least one entry, so FirstOrDefault is
            // not null. It takes the highest ApiVersion across all states: Available 2 and Break 4
            // give 4.
            ApiVersion = _featuresVersionsInfo.Values.OrderByDescending(v => v.ApiVersion).FirstOrDefault().ApiVersion;
        }

        public FeatureConfiguration WithUrlParameters(params object[] parameters)
        {
            // Formats the whole current Url, so any query text already appended by AddParameter is
            // treated as format text too. Call this first.
            Url = string.Format(Url, parameters);
            return this;
        }

        public FeatureConfiguration AddParameter(string key, string value)
        {
            // "api/x" becomes "api/x?a=1", then "api/x?a=1&b=2". Key and value are inserted as
            // given.
            var separator = Url.Contains("?") ? "&" : "?";
            Url = $"{Url}{$"{separator}{key}={value}"}";
            return this;
        }

        private void LoadFeatureVersionsConfigurations(IEnumerable<FeatureVersionAttribute> versionAttrs)
        {
            if (versionAttrs != null)
            {
                foreach (var attr in versionAttrs)
                {
                    // For a repeated state, an entry with a higher ApiAssemblyVersion replaces the
                    // stored one. On an equal or lower version, the one stored first stays.
                    if (_featuresVersionsInfo.ContainsKey(attr.VersionInfo.State) && _featuresVersionsInfo[attr.VersionInfo.State].ApiAssemblyVersion < attr.VersionInfo.ApiAssemblyVersion)
                    {
                        _featuresVersionsInfo[attr.VersionInfo.State] = attr.VersionInfo;
                    }
                    else if (!_featuresVersionsInfo.ContainsKey(attr.VersionInfo.State))
                    {
                        _featuresVersionsInfo.Add(attr.VersionInfo.State, attr.VersionInfo);
                    }
                }
            }

            // Default has state Available, so this fills Available only when no attribute supplied
            // it, using ApiVersion 1 and assembly version 1.0.0.0.
            var defaultFeature = FeatureVersion.Default();
            if (!_featuresVersionsInfo.ContainsKey(defaultFeature.State))
                _featuresVersionsInfo.Add(defaultFeature.State, defaultFeature);
        }
    }
}
