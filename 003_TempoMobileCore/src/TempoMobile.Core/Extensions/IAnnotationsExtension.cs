using System;
using System.Collections.Generic;
using TempoMobile.WebClient.PCL.Models;

namespace TempoMobile.Core.Extensions
{
    public static class IAnnotationsExtension
    {
        /// <summary>
        /// Método que te separa los días de una anotación en diferentes anotaciones, por ejemplo del día 3 al 5, nos devolverá 3 anotaciones una por día.
        /// </summary>
        public static IEnumerable<IAnotacion> SplitAnnotations(this IAnotacion anotacion, DateTime fechaFin)
        {
            var anotaciones = new List<IAnotacion>();
            var fechaIni = anotacion.FechaInicio;

            if (anotacion.FechaFin.HasValue)
            {
                fechaFin = anotacion.FechaFin.Value;
            }

            int days = (fechaFin.Date - anotacion.FechaInicio.Date).Days;

            for (int i = 0; i < days + 1; i++)
            {
                var currentDate = fechaIni.AddDays(i);
                var anotacionCopiada = anotacion.ShallowCopy();
                anotacionCopiada.WithDate(currentDate);
                anotacionCopiada.ConceptoNemo = anotacion.ConceptoNemo;

                anotaciones.Add(anotacionCopiada);
            }

            return anotaciones;
        }

        /// <summary>
        /// Método que te separa los días de una anotación en diferentes anotaciones, por ejemplo del día 3 al 5, nos devolverá 3 anotaciones una por día.
        /// </summary>
        public static IEnumerable<IAnotacion> SplitAnnotations(this IEnumerable<IAnotacion> anotaciones, DateTime fechaFin)
        {
            var result = new List<IAnotacion>();
            foreach (var anotacion in anotaciones)
            {
                result.AddRange(anotacion.SplitAnnotations(fechaFin));
            }

            return result;
        }
    }
}
