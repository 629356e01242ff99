/*
 * Event data holding an authentication outcome fixed at construction, plus a URL and error text
 * that can be set afterwards.
 */
using System;
using TempoMobile.Core.Services.Interfaces;
using TempoMobile.Core.CrashReporting;
using TempoMobile.Core;

namespace TempoMobile.Shared
{
    public class AuthenticationEventArgs : EventArgs
    {
        public eAuthenticationResult Result { get; }
        public string Url { get; set; }
        public string Error { get; set; }
        public AuthenticationEventArgs(eAuthenticationResult result)
        {
            Result = result;
        }
    }
}
