using Autofac;
using FenveRix.Factory;
using Xamarin.Forms;

namespace FenveRix.Bootstrapping
{
    /// <summary>
    /// Plantilla de arranque: construye el contenedor, la base de datos, registra las páginas y crea la Application.
    /// </summary>
    public abstract class BaseAppInitializer
    {
        public static BaseAppInitializer Instance { get; private set; }

        public Application Application { get; protected set; }

        protected BaseAppInitializer()
        {
            Instance = this;
        }

        protected void Init()
        {
            Bootstrapper.Container = Bootstrapper.ContainerBuilder.Build();

            InitializeDatabase();
            RegisterViews(Bootstrapper.Container.Resolve<IViewFactory>());
            ConfigureApplication();
        }

        protected abstract void InitializeDatabase();

        protected abstract void RegisterViews(IViewFactory viewFactory);

        protected abstract void ConfigureApplication();
    }
}
