using System.Threading.Tasks;

namespace FenveRix.Messaging
{
    public interface IMessagingService
    {
        /// <summary>
        /// Implemented by MessagingService, registered as a single instance in FenveRixModule.
        /// </summary>
        Task MakeCall(string tlf);

        Task SendEmailAsync(string email);
    }
}
