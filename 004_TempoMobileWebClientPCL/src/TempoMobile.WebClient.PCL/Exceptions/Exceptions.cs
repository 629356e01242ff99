/*
 * Defines the exceptions the web client raises. There are five OpenId types that carry only a
 * message, an empty UnauthorizeException, and a not-initialized error whose default message names
 * the Init call. WebApiClientException pairs an HTTP status code with an optional ApiError body.
 * Callers can read its status, a non-null Error and, for expired tokens, a ready-made user message
 * instead of parsing the exception text.
 */
using System;
using System.Net;
using TempoMobile.WebClient.PCL.Models;

namespace TempoMobile.WebClient.PCL.Exceptions
{
    public class OpenId_LOGIN_ERROR : Exception
    {
        public OpenId_LOGIN_ERROR(string message) : base(message) { }
    }

    public class OpenId_LOGIN_OK : Exception
    {
        public OpenId_LOGIN_OK(string message) : base(message) { }
    }

    public class OpenId_REFRESH_ERROR : Exception
    {
        public OpenId_REFRESH_ERROR(string message) : base(message) { }
    }

    public class OpenId_REFRESH_OK : Exception
    {
        public OpenId_REFRESH_OK(string message) : base(message) { }
    }

    public class OpenId_REFRESH_OK_WITHOUT_TOKEN : Exception
    {
        public OpenId_REFRESH_OK_WITHOUT_TOKEN(string message) : base(message) { }
    }

    public class UnauthorizeException : Exception
    {
    }

    public class WebApiClientException : Exception
    {
        public HttpStatusCode HttpStatusCode { get; private set; }

        /// <summary>
        /// Null when no ApiError was passed in. It is read only through Error, which substitutes a
        /// fresh empty ApiError, so callers can read Error.message without a null check.
        /// </summary>
        ApiError _error;
        public ApiError Error
        {
            get
            {
                return _error ?? new ApiError();
            }
        }

        /// <summary>
        /// Can be set after construction. UnauthorizedError yields text only when this is set to
        /// Expired; for any other value, or when it is unset, it yields null.
        /// </summary>
        public eTokenError? TokenError { get; set; }
        public string ExpiredMessage { get; set; }

        public string UnauthorizedError
        {
            get
            {
                return TokenError == eTokenError.Expired ? TokenExpiredMessage : null;
            }
        }

        /// <summary>
        /// Falls back to a fixed Spanish default when ExpiredMessage is null or empty, so a caller
        /// overrides the text by setting ExpiredMessage.
        /// </summary>
        string TokenExpiredMessage
        {
            get
            {
                return string.IsNullOrEmpty(ExpiredMessage) ? "El acceso a la aplicación ha caducado. Por favor, vuelve a loguinarse" : ExpiredMessage;
            }
        }

        /// <summary>
        /// True only for status 401; TokenError is not consulted here.
        /// </summary>
        public bool IsUnauthorized
        {
            get
            {
                return HttpStatusCode == HttpStatusCode.Unauthorized;
            }
        }

        /// <summary>
        /// The base message comes from error.message through a null-conditional read. With no error
        /// passed, Exception.Message falls back to the framework's generic text.
        /// </summary>
        public WebApiClientException(HttpStatusCode httpStatusCode, ApiError error = null) : base(error?.message)
        {
            HttpStatusCode = httpStatusCode;
            _error = error;
        }

        public WebApiClientException(HttpStatusCode httpStatusCode, string message, ApiError error = null)
                : base(message)
        {
            HttpStatusCode = httpStatusCode;
            _error = error;
        }

        public WebApiClientException(HttpStatusCode httpStatusCode, string message, Exception inner, ApiError error = null)
            : base(message, inner)
        {
            HttpStatusCode = httpStatusCode;
            _error = error;
        }
    }

    public class WebApiClientNotInitializedException : Exception
    {
        public WebApiClientNotInitializedException() : base("You must initialize the Web Api Service -> WebApiService.Init(\"serviceUrl\")") { }
        public WebApiClientNotInitializedException(string message) : base(message) { }
        public WebApiClientNotInitializedException(string message, Exception inner) : base(message, inner) { }
    }
}
