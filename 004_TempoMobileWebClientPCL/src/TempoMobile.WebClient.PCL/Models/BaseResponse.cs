/*
 * Gives derived response types a shared ErrorMessage string.
 */
namespace TempoMobile.WebClient.PCL.Models
{
    public abstract class BaseResponse
    {
        public string ErrorMessage { get; set; }
    }
}
