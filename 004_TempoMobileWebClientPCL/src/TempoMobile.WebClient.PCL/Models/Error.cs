/*
 * Models an API error. Message and ExceptionMessage start with a default connection-failure text,
 * so they are non-empty unless something assigns them.
 */
namespace TempoMobile.WebClient.PCL.Models
{
    public class Error
    {
        public string Message { get; set; } = "We had a problem during the connection to the API.";

        public string ExceptionType { get; set; }

        public string ExceptionMessage { get; set; } = "We had a problem during the connection to the API.";

        public string StackTrace { get; set; }
    }
}
