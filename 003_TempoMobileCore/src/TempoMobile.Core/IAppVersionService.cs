/*
 * Supplies the app's version as a string.
 */
namespace TempoMobile.Core
{
    public interface IAppVersionService
    {
        string GetVersion();
    }
}
