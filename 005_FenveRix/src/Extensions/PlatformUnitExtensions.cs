/*
 * Converts an int through the IDisplay resolved from the Bootstrapper container and truncates the
 * result; the container must exist before any call.
 */
using Autofac;
using FenveRix.Bootstrapping;
using FenveRix.Interfaces;

namespace FenveRix.Extensions
{
    public static class PlatformUnitExtensions
    {
        public static int ToPlatformUnits(this int value)
        {
            return (int)Bootstrapper.Container.Resolve<IDisplay>().ValueInDpi(value);
        }
    }
}
