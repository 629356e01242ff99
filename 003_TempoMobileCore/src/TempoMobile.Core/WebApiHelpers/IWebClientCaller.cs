/*
 * Wraps asynchronous web actions: a connectivity check, plus ExecuteAction overloads that run a
 * supplied delegate and report its outcome as a WebClientResult.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using TempoMobile.WebClient.PCL.Exceptions;
using TempoMobile.Core;
using FenveRix;

namespace TempoMobile.Core.WebApiHelpers
{
    public interface IWebClientCaller
    {
        /// <summary>
        /// comprueba si hay conectividad a internet
        /// </summary>
        /// <returns></returns>
        Task<bool> IsConnected();
        Task<WebClientResult> ExecuteAction(Func<Task> actionToExecute);
        /// <summary>
        /// The generic overload carries the delegate's T result inside WebClientResult&lt;T&gt;.
        /// </summary>
        Task<WebClientResult<T>> ExecuteAction<T>(Func<Task<T>> actionToExecute);
    }
}
