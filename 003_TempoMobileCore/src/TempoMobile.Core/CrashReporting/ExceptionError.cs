/*
 * Holds an exception's message, its stack trace and the local time the object was created.
 */
using System;

namespace TempoMobile.Core.CrashReporting
{
    public class ExceptionError
    {
        public DateTime TimeStamp { get; set; }
        public string Message { get; set; }
        public string StackTrace { get; set; }
     
        /// <summary>
        /// Every constructor chains here, so TimeStamp is always set to DateTime.Now.
        /// </summary>
        public ExceptionError()
        {
            TimeStamp = DateTime.Now;
        }

        public ExceptionError(string Message)
            : this()
        {
            this.Message = Message;
        }

        /// <summary>
        /// Reads ex.Message at once, so a null ex throws NullReferenceException.
        /// </summary>
        public ExceptionError(Exception ex) : this(ex.Message)
        {
            StackTrace = ex.StackTrace;
        }

        public override string ToString()
        {
            // Joins the two parts with no separator between them.
            return Message + StackTrace;
        }
    }
}
