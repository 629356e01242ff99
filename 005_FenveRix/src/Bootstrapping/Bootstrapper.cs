using Autofac;
using FenveRix.Factory;

namespace FenveRix.Bootstrapping
{
    /// <summary>
    /// Contenedor de dependencias (Autofac) y de páginas de la aplicación.
    /// Los módulos se registran en ContainerBuilder; BaseAppInitializer construye Container.
    /// </summary>
    public static class Bootstrapper
    {
        public static ContainerBuilder ContainerBuilder { get; } = new ContainerBuilder();

        public static IContainer Container { get; internal set; }

        public static ViewContainer ViewContainer { get; } = new ViewContainer();
    }
}
