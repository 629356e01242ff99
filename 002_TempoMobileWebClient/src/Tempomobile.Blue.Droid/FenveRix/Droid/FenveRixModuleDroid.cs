/*
 * Autofac module that registers the Android implementations of the connectivity, display and image
 * services, each as one shared instance.
 */
using Autofac;
using FenveRix.Helpers;
using FenveRix.Interfaces;
using FenveRix.Net;

namespace FenveRix.Droid
{
    /// <summary>
    /// Servicios de plataforma (Android) que FenveRix declara: conectividad, pantalla e imágenes.
    /// </summary>
    public class FenveRixModuleDroid : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // With SingleInstance, every resolution of IReachabilityService returns the same
            // object for the container's lifetime.
            builder.RegisterType<ReachabilityService>()
                   .As<IReachabilityService>()
                   .SingleInstance();

            builder.RegisterType<DisplayDroid>()
                   .As<IDisplay>()
                   .SingleInstance();

            builder.RegisterType<ImageHelperDroid>()
                   .As<IImageHelper>()
                   .SingleInstance();
        }
    }
}
