/*
 * Time units a measurement can be given in, from minutes to milliseconds.
 */
namespace FenveRix.Diagnostics
{
    public enum OutputUnit
    {
        Minutes,
        Seconds,
        Miliseconds
    }
}
