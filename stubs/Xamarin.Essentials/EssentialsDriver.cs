// Stand-in for Xamarin.Essentials: the driver's side of the device (a test or the example runs the app and plays
// the user): the permission answers it hands in, and the e-mails and URIs (tel:, https:...) the app opened.
using System;
using System.Collections.Generic;

namespace Xamarin.Essentials
{
    public static class EssentialsDriver
    {
        private static readonly Dictionary<Type, PermissionStatus> _status = new Dictionary<Type, PermissionStatus>();
        private static readonly Dictionary<Type, PermissionStatus> _answers = new Dictionary<Type, PermissionStatus>();
        private static readonly HashSet<Type> _denied = new HashSet<Type>();

        /// <summary>E-mails the app handed to the mail app (Email.ComposeAsync).</summary>
        public static List<EmailMessage> Emails { get; } = new List<EmailMessage>();

        /// <summary>URIs the app opened (Launcher.OpenAsync), e.g. "tel:600000000".</summary>
        public static List<string> LaunchedUris { get; } = new List<string>();

        /// <summary>The status a check of this permission returns until a request changes it.</summary>
        public static void SetStatus<TPermission>(PermissionStatus status) where TPermission : Permissions.BasePermission
        {
            _status[typeof(TPermission)] = status;
        }

        /// <summary>What the user answers whenever the app requests this permission.</summary>
        public static void Answer<TPermission>(PermissionStatus answer) where TPermission : Permissions.BasePermission
        {
            _answers[typeof(TPermission)] = answer;
        }

        /// <summary>Forgets statuses, answers and records.</summary>
        public static void Reset()
        {
            _status.Clear();
            _answers.Clear();
            _denied.Clear();
            Emails.Clear();
            LaunchedUris.Clear();
        }

        internal static PermissionStatus StatusOf(Type permission)
        {
            return _status.TryGetValue(permission, out var status) ? status : PermissionStatus.Denied;
        }

        internal static PermissionStatus AnswerTo(Type permission)
        {
            if (!_answers.TryGetValue(permission, out var answer))
            {
                throw new InvalidOperationException($"The app requested the permission {permission.Name} and the driver gave no answer (EssentialsDriver.Answer<{permission.Name}>).");
            }
            return answer;
        }

        internal static void Record(Type permission, PermissionStatus status)
        {
            _status[permission] = status;
            if (status == PermissionStatus.Denied)
            {
                _denied.Add(permission);
            }
        }

        internal static bool WasDenied(Type permission)
        {
            return _denied.Contains(permission) && StatusOf(permission) != PermissionStatus.Granted;
        }
    }
}
