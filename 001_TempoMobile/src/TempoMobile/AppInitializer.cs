/*
 * Builds the app at startup on top of BaseAppInitializer. A private constructor calls the
 * inherited Init, and the overrides here supply the startup steps. InitializeDatabase creates the
 * SQLite tables in two database files. RegisterViews pairs each view model with the page the view
 * factory builds for it. ConfigureApplication resolves services from Bootstrapper.Container, sets
 * up Reachability, AutoMapper and Identity, and decides whether the stored login counts as
 * authenticated. Last, it creates the application with the initialization page as its first page.
 */
using AutoMapper;
using Autofac;
using System;
using System.IO;
using Xamarin.Forms;
using FenveRix;
using FenveRix.Factory;
using FenveRix.Bootstrapping;
using SQLite;
using TempoMobile.Core;
using TempoMobile.Core.Models;
using TempoMobile.Core.Services.Interfaces;
using TempoMobile.ViewModels;
using TempoMobile.Views;
using TempoMobile.ViewModels.Common;
using TempoMobile.Views.Common;
using TempoMobile.ViewModels.Marcajes;
using TempoMobile.Views.Marcajes;
using TempoMobile.ViewModels.Anotaciones;
using TempoMobile.Views.Anotaciones;
using TempoMobile.ViewModels.EquipoBloc;
using TempoMobile.Views.EquipoBloc;
using TempoMobile.ViewModels.PersonasPresentes;
using TempoMobile.Views.PersonasPresentes;

namespace TempoMobile
{
    public class AppInitializer : BaseAppInitializer
    {
        #region Constructors

        /// <summary>
        /// The constructor is private, so instances come only through Instance. Because it calls
        /// Init, the startup work runs as soon as an AppInitializer is created.
        /// </summary>
        AppInitializer() : base()
        {
            Init();
        }

        #endregion


        /// <summary>
        /// Returns the base class's current instance when one is set. Otherwise it constructs a new
        /// AppInitializer, which runs Init right away, and returns that.
        /// </summary>
        public static BaseAppInitializer Instance
        {
            get => BaseAppInitializer.Instance ?? new AppInitializer();
        }


        /// <summary>
        /// Opens two SQLite files in the app's data directory: one for general data and one only
        /// for localized texts. The true argument makes DateTime values be stored as ticks.
        /// sqlite-net's CreateTable creates a missing table and adds new columns to an existing
        /// one, so running this on every start keeps the schema current without dropping rows.
        /// </summary>
        protected override void InitializeDatabase()
        {
            string dataDir = Xamarin.Essentials.FileSystem.AppDataDirectory;

            //DB para los datos en general
            SQLiteConnection db = new SQLiteConnection(Path.Combine(dataDir, "TempoMobileDB"), true);
            //DB único para los textos localizados
            SQLiteConnection dbTextos = new SQLiteConnection(Path.Combine(dataDir, "TempoMobileTextsDB"), true);

            //Creación de las tablas en orden
            db.CreateTable<ConfiguracionApp>();
            db.CreateTable<Configuracion>();
            db.CreateTable<Idioma>();
            db.CreateTable<Incidencia>();            
            db.CreateTable<Permiso>();
            db.CreateTable<SentidoDePaso>();
            db.CreateTable<Tarea>();

            db.CreateTable<IncidenciaDiaria>();
            db.CreateTable<IncidenciaPorHoras>();

            //Creación de la tabla de textos
            dbTextos.CreateTable<Texto>();

            //Tablas con datos del usuario
            db.CreateTable<Usuario>();
        }


        /// <summary>
        /// Each call maps a view model type to the page the factory builds when that view model is
        /// resolved, as InitMainPage does for InitializeAppPageVM. Some pages serve more than one
        /// view model: MarcajesEdicionPage, AnnotationDetailPage and ValidationDetailPage each
        /// appear twice, so a change to one of those pages affects both flows.
        /// </summary>
        protected override void RegisterViews(IViewFactory viewFactory)
        {
            viewFactory.Register<InitializeAppPageVM, InitializeAppPage>();
            viewFactory.Register<LoginPageVM, LoginPage>();

            viewFactory.Register<RootPageVM, RootPage>();
            viewFactory.Register<MapaPageVM, MapaPage>();
            viewFactory.Register<MenuPageVM, MenuPage>();
            viewFactory.Register<ComentarioPageVM, ComentarioPage>();
            viewFactory.Register<MarcajesPageVM, MarcajesPage>();
            viewFactory.Register<MarcajesOpcionesPageVM, MarcajesOpcionesPage>();
            viewFactory.Register<SelectorIncidencesVM, SelectorIncidencesPage>();
            viewFactory.Register<SelectorTareasVM, SelectorTareasPage>();
            viewFactory.Register<MarcajesHistorialViewModel, MarcajesHistorialPage>();
            viewFactory.Register<MarcajesEdicionViewModel, MarcajesEdicionPage>();
            viewFactory.Register<MarcajesEdicionConsultaValidacionesViewModel, MarcajesEdicionPage>();
            viewFactory.Register<SelectorDocumentoPageVM, SelectorDocumentoPage>();
            viewFactory.Register<MarcajesManualVM, MarcajesManualPage>();
            viewFactory.Register<AgendaMonthPageVM, AgendaPage>();
            viewFactory.Register<AgendaCompactMonthPageVM, AgendaCompactMonthPage>();
            viewFactory.Register<AgendaYearPageVM, AgendaYearPage>();
            viewFactory.Register<RequestAnnotationPageVM, RequestAnnotationPage>();
            viewFactory.Register<FiltroAnotacionesPageVM, FiltroAnotacionesPage>();
            viewFactory.Register<AnnotationDetailPageVM, AnnotationDetailPage>();
            viewFactory.Register<SelectorIncidenciasDiariasVM, SelectorIncidencesDiariasPage>();
            viewFactory.Register<SelectorIncidenciasPorHorasVM, SelectorIncidencesPorHorasPage>();
            viewFactory.Register<MyValidationsPageVM, MyValidationsPage>();
            viewFactory.Register<MyValidationsDetailPageVM, AnnotationDetailPage>();
            viewFactory.Register<MisVariablesPageVM, MisVariablesPage>();
            viewFactory.Register<ValidationsPageVM, ValidationListPage>();
            viewFactory.Register<ValidationsDetailPageVM, ValidationDetailPage>();
            viewFactory.Register<MarcajesEdicionValidacionViewModel, ValidationDetailPage>();
            viewFactory.Register<EquipoPageVM, EquipoPage>();
            viewFactory.Register<PersonPageVM, PersonPage>();
            viewFactory.Register<BlocTabbedPageVM, BlocTabbedPage>();
            viewFactory.Register<BlocPageVM, BlocPage>();
            viewFactory.Register<PuntosReunionPageVM, PuntosReunionPage>();
            viewFactory.Register<PersonasPresentesPageVM, PersonasPresentesPage>();
            viewFactory.Register<PersonaPresentePageVM, PersonaPresentePage>();
            viewFactory.Register<PerfilPersonalPageVM, PerfilPersonalPage>();
            viewFactory.Register<SelectorImagenPageVM, SelectorImagenPage>();
            viewFactory.Register<ChangePasswordPageVM, ChangePasswordPage>();
            viewFactory.Register<SelectorIdiomaVM, SelectorIdiomaPage>();
            viewFactory.Register<EditorPageVM, EditorPage>();
            viewFactory.Register<ConfiguracionPageVM, ConfiguracionPage>();
            viewFactory.Register<SelectorPaginaInicialVM, SelectorPaginaInicialPage>();
            viewFactory.Register<ConfiguracionExternaPageVM, ConfiguracionExternaPage>();
            viewFactory.Register<EmptyPageVM, EmptyPage>();
            viewFactory.Register<LinkPageVM, LinkPage>();
        }

        /// <summary>
        /// The configuration service is resolved first because its DispositivoCompartido and
        /// GuardarCredenciales flags decide the stored-login outcome below. The main page is built
        /// only after AutoMapper, Identity and AUTENTICADO are set, so all three are in place
        /// before the first page is created.
        /// </summary>
        protected override void ConfigureApplication()
        {
            //Resolvemos el servicio de configuración en el cotenedor
            IConfiguracionService configuracionService = Bootstrapper.Container.Resolve<IConfiguracionService>();
            
            //Inicializamos el servicio de Reachability
            Reachability.Init();

            // Inicializar el AutoMapper
            Mapper.Initialize(cfg => {
                // AutoMapper 8 prueba también los métodos no públicos de System.Linq.Enumerable, que en .NET 10 tienen restricciones que rompen la configuración: solo los públicos
                ((System.Collections.Generic.List<System.Reflection.MethodInfo>)((AutoMapper.Configuration.IProfileConfiguration)cfg).SourceExtensionMethods).RemoveAll(m => !m.IsPublic);
                // With null collections allowed, AutoMapper maps a null source collection to null
                // instead of to an empty collection.
                cfg.AllowNullCollections = true;
                // The core project's profile is added before this project's own Mappings profile.
                cfg.AddProfile(new Core.Mappings());
                cfg.AddProfile(new Mappings());
            });

            //Inicializamos el servicio de Usuario
            Identity.Init(Bootstrapper.Container.Resolve<IIdentityService>());
                                 
            //Comprobación del usuario conectado
            //El valor del password o del idtoken se puede comprobar, ya que sólo se guardan en las settings siempre y cuando
            //sea correcta la autenticación, y se vacían cuando se hace logout                      
            bool existeCredencial = (TMSettings.UsuarioSettings.CONECTADO &&
                (!string.IsNullOrEmpty(TMSettings.UsuarioSettings.PASSWORD) ||
                (TMSettings.ConfiguracionSettings.TIPO_INICIO_SESION == (int)TempoMobile.Core.Enumerations.ModoAutenticacion.LDAP && !string.IsNullOrEmpty(TMSettings.UsuarioSettings.IDTOKEN))));
                                    
            // The stored login counts only on a non-shared device that keeps credentials and has a
            // stored credential. For example, take CONECTADO true, PASSWORD empty, LDAP login and
            // a non-empty IDTOKEN: existeCredencial is true. With GuardarCredenciales true and
            // DispositivoCompartido false, AUTENTICADO becomes true. On a shared device the same
            // credential gives false.
            TMSettings.UsuarioSettings.AUTENTICADO = (!configuracionService.DispositivoCompartido && existeCredencial && configuracionService.GuardarCredenciales);                                                   

            //Por último, generamos la página de inicio
            InitMainPage();
        }


        /// <summary>
        /// Builds the first page from the view factory using the InitializeAppPageVM registration.
        /// It then creates TempoMobileApp and stores it in the inherited Application property
        /// before passing it that page, so the app object is already set when InitPage runs.
        /// </summary>
        private void InitMainPage()
        {
            var viewFactory = Bootstrapper.Container.Resolve<IViewFactory>();
            Page mainPage = viewFactory.Resolve<InitializeAppPageVM>();

            var app = new TempoMobileApp();
            Application = app;
            app.InitPage(mainPage);
        }


    }
}
