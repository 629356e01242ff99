/*
 * Registers the app's navigator, menu and annotation detail option strategies and the validation
 * service with Autofac, each as one shared instance per container. It also adds a delegate that
 * hands out the current flyout detail page.
 */
using Autofac;
using FenveRix.Navigation;
using System;
using TempoMobile.Strategies;
using TempoMobile.ViewModels.Annotationes;
using Xamarin.Forms;

namespace TempoMobile
{
    public class TempoMobileModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // SingleInstance means every resolve of the interface from this container returns the
            // same object, so any state these types keep is shared by all consumers.
            builder.RegisterType<Navigator>()
                   .As<INavigator>()
                   .SingleInstance();

            builder.RegisterType<MenuStrategy>()
                       .As<IMenuStrategy>()
                       .SingleInstance();

            builder.RegisterType<AnnotationDetailOptionsStrategy>()
                   .As<IAnnotationDetailOptionsStrategy>()
                   .SingleInstance();

            builder.RegisterType<IncidenciaDiariaDetailOption>()
                   .As<IAnnotationIncidenciaDiariaDetailOption>()
                   .SingleInstance();

            builder.RegisterType<IncidenciaPorHorasDetailOption>()
                   .As<IAnnotationIncidenciaPorHorasDetailOption>()
                   .SingleInstance();

            builder.RegisterType<ContadorDetailOption>()
                   .As<IAnnotationContadorDetailOption>()
                   .SingleInstance();

            builder.RegisterType<HorarioDetailOption>()
                   .As<IAnnotationHorarioDetailOption>()
                   .SingleInstance();

            builder.RegisterType<GrupoHorarioDetailOption>()
                   .As<IAnnotationGrupoHorarioDetailOption>()
                   .SingleInstance();

            builder.RegisterType<MarcajeEtempoDetailOption>()
                   .As<IAnnotationMarcajesDetailOption>()
                   .SingleInstance();


            builder.RegisterType<Services.ValidationsService>()
                .As<Services.IValidationsService>()
                .SingleInstance();


            // The lambda reads Application.Current.MainPage on each call, not at registration, so
            // it returns whatever detail page is showing at that moment.
            builder.RegisterInstance(new Func<Xamarin.Forms.Page>(() =>
                {
                    // The cast throws InvalidCastException if MainPage is not a FlyoutPage when
                    // the delegate is called.
                    return ((Xamarin.Forms.FlyoutPage)Xamarin.Forms.Application.Current.MainPage).Detail;
                }));
        }
    }
}
