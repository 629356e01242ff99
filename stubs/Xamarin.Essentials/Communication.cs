// Stand-in for Xamarin.Essentials: e-mail and URI launching. The phone's apps are outside the app: what it hands
// them is recorded in EssentialsDriver (Emails, LaunchedUris) for the driver to read.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class EmailMessage
    {
        public string Subject { get; set; }

        public string Body { get; set; }

        public List<string> To { get; set; }
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            EssentialsDriver.Emails.Add(message);
            return Task.CompletedTask;
        }
    }

    public class ReadOnlyFile
    {
        public ReadOnlyFile(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }

    public class OpenFileRequest
    {
        public ReadOnlyFile File { get; set; }
    }

    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            EssentialsDriver.LaunchedUris.Add(uri);
            return Task.CompletedTask;
        }

        /// <summary>The file is recorded as its file URI.</summary>
        public static Task OpenAsync(OpenFileRequest request)
        {
            return OpenAsync(new System.Uri(request.File.FullPath).AbsoluteUri);
        }
    }
}
