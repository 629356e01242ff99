/*
 * Output targets for a chronometer; only VSOutput is defined.
 */
namespace FenveRix.Diagnostics
{
    public enum ChronometerOutput
    {
        VSOutput
    }
}
