/*
 * Two kinds of crash; the values are 0 and 1 in declaration order.
 */
namespace TempoMobile.Core.CrashReporting
{
    public enum CrashType
    {
        Exception,
        WebApiClientException
    }
}
