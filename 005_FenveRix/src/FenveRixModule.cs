using Autofac;
using FenveRix.Factory;
using FenveRix.Messaging;
using FenveRix.Navigation;
using FenveRix.Reloj;
using FenveRix.Views;

namespace FenveRix
{
    /// <summary>
    /// Servicios portables del framework. Los de plataforma los registra FenveRix.Droid.FenveRixModuleDroid.
    /// </summary>
    public class FenveRixModule : Module
    {
        /// <summary>
        /// Every service is a single instance. Navigator therefore shares one IPage and one
        /// IViewFactory for the app's lifetime, and resolving IViewFactory also sets
        /// ViewFactory.Instance.
        /// </summary>
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<ViewFactory>()
                   .As<IViewFactory>()
                   .SingleInstance();

            builder.RegisterType<MainPageNavigation>()
                   .As<IPage>()
                   .SingleInstance();

            builder.RegisterType<Navigator>()
                   .As<INavigator>()
                   .SingleInstance();

            builder.RegisterType<MessagingService>()
                   .As<IMessagingService>()
                   .SingleInstance();

            builder.RegisterType<RelojService>()
                   .As<IReloj>()
                   .SingleInstance();
        }
    }
}
