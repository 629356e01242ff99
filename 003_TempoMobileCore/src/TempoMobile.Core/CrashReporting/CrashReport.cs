/*
 * Sends handled exceptions and analytics events to App Center, but only while the configuration
 * service reports log sending as enabled. It works as a lazily created singleton. Every Send
 * overload funnels into ManageAppCenterReport. That method adds the server, the user name and a
 * timestamp to any extra data before calling Crashes.TrackError.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Autofac;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using FenveRix.Bootstrapping;
using FenveRix.Extensions;
using TempoMobile.Core.Services.Interfaces;
using static TempoMobile.Core.TMSettings;

namespace TempoMobile.Core.CrashReporting
{
    public class CrashReport
    {
        public readonly IConfiguracionService ConfiguracionService;

        private static CrashReport _crashReportInstance;

        /// <summary>
        /// Resolves the configuration service from the Bootstrapper container, so the container
        /// must be built before Instance is first read.
        /// </summary>
        private CrashReport()
        {
            ConfiguracionService =
                Bootstrapper.Container.Resolve<IConfiguracionService>();
        }

        public static CrashReport Instance
        {
            // The instance is created on first access and reused after that; no locking is done.
            get
            {
                if (_crashReportInstance == null)
                {
                    _crashReportInstance = new CrashReport();
                }

                return _crashReportInstance;
            }
        }

        public void Send (Exception ex)
        {
            Send(ex, null);
        }

        /// <summary>
        /// Wraps one key/value pair as extra data; a null key makes the dictionary initializer
        /// throw ArgumentNullException.
        /// </summary>
        public void Send(Exception ex, string key, string value)
        {
            Dictionary<string, string> extraData = new Dictionary<string, string>
            {
                {key, value }
            };
            Send(ex, extraData);
        }

        public void Send(Exception ex, Dictionary<string, string> extraData)
        {
           ManageAppCenterReport(ex, extraData);
        }

        public void TrackEvent(string identifier, Dictionary<string, string> extraparams)
        {
            if (!ConfiguracionService.EnvioLogsHabilitado)
            {
                return;
            }
           
            Analytics.TrackEvent(identifier, extraparams);
        }

        private void ManageAppCenterReport(Exception ex, Dictionary<string, string> extraData = null)
        {
            // The flag is checked on every call, so turning log sending off takes effect for the
            // next report.
            if (!ConfiguracionService.EnvioLogsHabilitado)
            {
                return;
            }

            Dictionary<string, string> props = SerializeException(ex);

            if (extraData != null)
            {
                // The extra data is merged in after the standard properties.
                props.AddRange(extraData);
            }

            // The original exception is reported, not the unwrapped one.
            Crashes.TrackError(ex, props);
        }

        private Dictionary<string, string> SerializeException(Exception ex)
        {
            // ExceptionError is used here only for its creation time, formatted with "s" as
            // yyyy-MM-ddTHH:mm:ss in local time.
            ExceptionError exceptionError = new ExceptionError(GetInnerException(ex));
            return new Dictionary<string, string>
            {
                {"WepApiServer", ConfiguracionService.Servidor},
                {"Username", UsuarioSettings.USERNAME},
                {"TimeStamp ", exceptionError.TimeStamp.ToString("s",CultureInfo.InvariantCulture)}
            };
        }

        /// <summary>
        /// Follows InnerException through nested AggregateExceptions. For example, an
        /// AggregateException wrapping another AggregateException wrapping an IOException yields
        /// the IOException. An AggregateException with no inner exception is returned as is.
        /// </summary>
        private Exception GetInnerException(Exception exception)
        {
            if (exception is AggregateException && exception.InnerException != null)
            {
                return GetInnerException(exception.InnerException);
            }

            return exception;
        }
    }
}
