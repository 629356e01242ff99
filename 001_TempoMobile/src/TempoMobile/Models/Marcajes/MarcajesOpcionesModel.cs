/*
 * Holds the options chosen for a clock-in: incidence, task, comment and an attached image file.
 */
using Plugin.Media.Abstractions;
using TempoMobile.Core.Models;

namespace TempoMobile.Models.Marcajes
{
    public class MarcajesOpcionesModel
    {
        public Incidencia Incidence { get; set; }
        public Tarea Tarea { get; set; }
        public string Comment { get; set; }
        public MediaFile ImagenMediaFile { get; set; }
    }
}
