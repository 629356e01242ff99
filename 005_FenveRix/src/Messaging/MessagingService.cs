/*
 * Hands calls and e-mail to the device through Xamarin.Essentials. MakeCall opens a tel: URI built
 * from the number, and SendEmailAsync opens the composer for one recipient with an empty subject
 * and body.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace FenveRix.Messaging
{
    public class MessagingService : IMessagingService
    {
        public MessagingService() { }

        public async Task MakeCall(string tlf)
        {
            await Launcher.OpenAsync("tel:" + tlf);
        }

        public async Task SendEmailAsync(string email)
        {
            EmailMessage message = new EmailMessage
            {
                Subject = "",
                Body = "",
                To = new System.Collections.Generic.List<string> { email }
            };

            await Email.ComposeAsync(message);
        }
    }
}
