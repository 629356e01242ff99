/*
 * Unit tests for the web client library's rules, with no running app. One group checks how a
 * feature definition, given a server Version, yields a state, the API version to call and a URL
 * with its parameters. The other group feeds hand-built JSON through Json.NET and checks which
 * annotation model each entry becomes, and that the date converter round-trips under a day-first
 * culture.
 */
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using TempoMobile.WebClient.PCL.Enumerations;
using TempoMobile.WebClient.PCL.Features;
using TempoMobile.WebClient.PCL.Features.Extensions;
using TempoMobile.WebClient.PCL.Features.Helpers;
using TempoMobile.WebClient.PCL.Models;
using Xunit;

namespace TempoMobile.Tests
{
    // Rules of part 004 that the jobs rest on: the feature version gate and the JSON converters.
    public class FeatureGateTests
    {
        /// <summary>
        /// One feature can move from Break to Available as the version rises, while another moves
        /// from NotAvailable to Available.
        /// </summary>
        [Fact]
        public void State_follows_the_server_version()
        {
            // MARCAJE_POST breaks below 2.0; POST_MARCAJE_CONFIRMACION appears from 2.0.1.
            Assert.Equal(FeatureState.Break, MarcajesFeatures.MARCAJE_POST.GetState(new Version(1, 9, 0, 0)));
            Assert.Equal(FeatureState.Available, MarcajesFeatures.MARCAJE_POST.GetState(new Version(2, 0, 0, 0)));
            Assert.Equal(FeatureState.NotAvailable, MarcajesFeatures.POST_MARCAJE_CONFIRMACION.GetState(new Version(2, 0, 0, 0)));
            Assert.Equal(FeatureState.Available, MarcajesFeatures.POST_MARCAJE_CONFIRMACION.GetState(new Version(2, 0, 1, 0)));
        }

        [Fact]
        public void Api_version_asked_is_the_newest_the_server_supports()
        {
            // Server 8.5 gets API version 2 and server 9.0 gets version 3, so the configuration
            // follows the server version.
            Assert.Equal(2, MarcajesFeatures.MARCAJES_PAGE.GetConfiguration(new Version(8, 5, 0, 0)).ApiVersion);
            Assert.Equal(3, MarcajesFeatures.MARCAJES_PAGE.GetConfiguration(new Version(9, 0, 0, 0)).ApiVersion);
            // The arguments 7, "a" and "b" fill the route id and the two query values in order;
            // this call passes no version.
            Assert.Equal("api/marcajes/7?fechaInicio=a&fechaFin=b",
                MarcajesFeatures.MARCAJES_PAGE.GetConfiguration().WithUrlParameters(7, "a", "b").Url);
        }

        [Fact]
        public void Feature_is_available_only_from_its_api_version()
        {
            Assert.False(FeaturesHelper.AvailableFeature(1, GeneralFeatures.VERSION));
            // With API version 2 the check passes for two features at once, while version 1 fails
            // for VERSION alone.
            Assert.True(FeaturesHelper.AvailableFeature(2, GeneralFeatures.VERSION, GeneralFeatures.RECURSOS));
        }
    }

    public class AnnotationConvertersTests
    {
        /// <summary>
        /// Double braces are literal braces in the interpolated string; the enums are written as
        /// their integer values, as the converters read them.
        /// </summary>
        static string Anotacion(eTipoAnotacion tipo, eAplicacion aplicacion, int id) =>
            $"{{\"Id\":{id},\"TipoAnotacion\":{(int)tipo},\"Aplicacion\":{(int)aplicacion},\"FechaInicio\":\"2026-03-02T00:00:00\",\"ConceptoNombre\":\"Vacaciones\"}}";

        [Fact]
        public void Model_is_chosen_by_type_and_application()
        {
            // Five entries that differ only in type, application and Id, so each result shows the
            // choice the converter made.
            var json = "{\"Annotations\":[" + string.Join(",",
                Anotacion(eTipoAnotacion.Incidencia, eAplicacion.eTempo, 1),
                Anotacion(eTipoAnotacion.Incidencia, eAplicacion.Millenium, 2),
                Anotacion(eTipoAnotacion.IncidenciaPorHoras, eAplicacion.eTempo, 3),
                Anotacion(eTipoAnotacion.Movimiento, eAplicacion.eTempo, 4),
                Anotacion(eTipoAnotacion.Zona, eAplicacion.eTempo, 5)) + "]}";

            var anotaciones = JsonConvert.DeserializeObject<GetAnnotationsResponse>(json).Annotations.ToList();

            Assert.IsType<AnotacionEtempoIncidenciaDiaria>(anotaciones[0]);
            Assert.IsType<AnotacionIncidenciaDiaria>(anotaciones[1]);
            Assert.IsType<AnotacionEtempoIncidenciaPorHoras>(anotaciones[2]);
            Assert.IsType<MarcajeEtempo>(anotaciones[3]);
            // A Zona entry becomes null instead of being dropped, so the list keeps five
            // positions.
            Assert.Null(anotaciones[4]);
            // Shared fields are still filled whatever subclass was chosen.
            Assert.Equal("Vacaciones", anotaciones[0].ConceptoNombre);
            Assert.Equal(new DateTime(2026, 3, 2), anotaciones[1].FechaInicio);
        }

        [Fact]
        public void Detail_keeps_its_history()
        {
            // Raw values 11 and 2 are used here, plus a start hour and two empty history objects.
            var json = "{\"Annotation\":{\"Id\":9,\"TipoAnotacion\":11,\"Aplicacion\":2,\"HoraInicio\":540,\"Historico\":[{},{}]}}";

            var detalle = JsonConvert.DeserializeObject<GetDetailAnnotationResponse>(json).Annotation;

            // IsType returns the typed instance, so HoraInicio can be read without a cast.
            var porHoras = Assert.IsType<AnotacionIncidenciaPorHorasDetalle>(detalle);
            Assert.Equal(540, porHoras.HoraInicio);
            // Each empty object still yields one history entry.
            Assert.Equal(2, detalle.Historico.Count());
        }

        [Fact]
        public void Date_converter_reads_back_what_it_wrote_under_a_day_first_culture()
        {
            var cultura = CultureInfo.CurrentCulture;
            // A culture that puts the day first, so a culture-based parse would swap day and month
            // in the written text.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var converter = new WebClient.PCL.Converters.DateTimeConverter();
                var json = JsonConvert.SerializeObject(new DateTime(2026, 12, 5), converter);

                // The converter writes month first with slashes whatever the current culture is,
                // and reading back through the same converter gives the same date.
                Assert.Equal("\"12/05/2026\"", json);
                Assert.Equal(new DateTime(2026, 12, 5), JsonConvert.DeserializeObject<DateTime?>(json, converter));
            }
            finally
            {
                // CurrentCulture belongs to the thread, so it is restored to keep other tests
                // running on that thread unaffected.
                CultureInfo.CurrentCulture = cultura;
            }
        }
    }
}
