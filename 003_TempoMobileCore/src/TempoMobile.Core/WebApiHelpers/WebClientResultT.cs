/*
 * Outcome of a guarded remote call that also carries the value the call returned.
 */
using TempoMobile.WebClient.PCL.Exceptions;

namespace TempoMobile.Core.WebApiHelpers
{
    public class WebClientResult<T> : WebClientResult
    {
        public T Result { get; set; }

        public WebClientResult() : base()
        {
        }

        /// <summary>
        /// Copies the status fields from data when it is non-null; with null data the flags stay
        /// false and the exception stays null.
        /// </summary>
        public WebClientResult(T result, WebClientResult data) : this()
        {
            Result = result;

            if (data != null)
            {
                Success = data.Success;
                NoConnectivity = data.NoConnectivity;
                NoServerConnectivity = data.NoServerConnectivity;
                WebApiException = data.WebApiException;
            }
        }
    }
}
