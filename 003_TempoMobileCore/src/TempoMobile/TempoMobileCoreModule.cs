/*
 * Autofac module that binds each core service and repository interface to its implementation in
 * the app's container. All 25 registrations use SingleInstance, so one object per interface is
 * created on first resolve and shared by every consumer for the container's lifetime, along with
 * any state it holds. Each interface is registered once, so no later registration overrides an
 * earlier one.
 */
using Autofac;
using TempoMobile.Core.PickPhoto;
using TempoMobile.Core.Repositories.Interfaces;
using TempoMobile.Core.Repositories.Services.AppConfiguration;
using TempoMobile.Core.Services;
using TempoMobile.Core.Services.Interfaces;
using TempoMobile.Core.WebApiHelpers;
using TempoMobile.Repositories.Services;
using TempoMobile.Services;

namespace TempoMobile
{
    public class TempoMobileCoreModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<WebClientCaller>().As<IWebClientCaller>().SingleInstance();
            // As a singleton, TextosRepository runs its constructor, which seeds the texts
            // database and copies texts into settings, once per container, at the first resolve of
            // ITextosRepository.
            builder.RegisterType<TextosRepository>().As<ITextosRepository>().SingleInstance();
            // The implementation type keeps its declared class name, TareasReposiroty, so the
            // spelling here must match it.
            builder.RegisterType<TareasReposiroty>().As<ITareasRepository>().SingleInstance();
            builder.RegisterType<SentidosDePasoRepository>().As<ISentidosDePasoRepository>().SingleInstance();
            builder.RegisterType<PermisosRepository>().As<IPermisosRepository>().SingleInstance();
            builder.RegisterType<IncidenciasRepository>().As<IIncidenciasRepository>().SingleInstance();
            builder.RegisterType<IncidenciasDiariaRepository>().As<IIncidenciasDiariaRepository>().SingleInstance();
            builder.RegisterType<IncidenciasPorHorasRepository>().As<IIncidenciasPorHorasRepository>().SingleInstance();
            builder.RegisterType<IdiomasRepository>().As<IIdiomasRepository>().SingleInstance();
            builder.RegisterType<ConfiguracionRepository>().As<IConfiguracionRepository>().SingleInstance();
            builder.RegisterType<ConfiguracionAppRepository>().As<IConfiguracionAppRepository>().SingleInstance();
            builder.RegisterType<UsuarioRepository>().As<IUsuarioRepository>().SingleInstance();

            builder.RegisterType<AccountService>().As<IAccountService>().SingleInstance();
            builder.RegisterType<ConfigurationServiceSettings>().As<IConfiguracionService>().SingleInstance();
            builder.RegisterType<RecursosService>().As<IRecursosService>().SingleInstance();
            builder.RegisterType<MarcajesService>().As<IMarcajesService>().SingleInstance();
            builder.RegisterType<IdentityService>().As<IIdentityService>().SingleInstance();

            builder.RegisterType<PickPhotoStrategy>().As<IPickPhotoStrategy>().SingleInstance();

            builder.RegisterType<DocumentosService>().As<IDocumentosService>().SingleInstance();
            builder.RegisterType<EquipoBlocService>().As<IEquipoBlocService>().SingleInstance();
            builder.RegisterType<PersonasPresentesService>().As<IPersonasPresentesService>().SingleInstance();
            builder.RegisterType<AnotacionesService>().As<IAnotacionesService>().SingleInstance();
            builder.RegisterType<ConfigService>().As<IConfigService>().SingleInstance();

            // Only one ITokenStore exists per container; every service that takes one gets this
            // same BBDDTokenStore.
            builder.RegisterType<BBDDTokenStore>().As<ITokenStore>().SingleInstance();

            builder.RegisterType<AgendaService>().As<IAgendaService>().SingleInstance();
        }
    }
}
