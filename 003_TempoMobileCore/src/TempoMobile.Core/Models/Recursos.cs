/*
 * Groups one batch of resources with a timestamp. Each kind comes as a list of its model:
 * languages, incidents, tasks, texts, permissions, passage directions, settings, and daily and
 * hourly incidents.
 */
using System;
using System.Collections.Generic;

namespace TempoMobile.Core.Models
{
    public class Recursos
    {
        public DateTime Hora { get; set; }
        public List<Idioma> Idiomas { get; set; }
        public List<Incidencia> Incidencias { get; set; }
        public List<Tarea> Tareas { get; set; }
        public List<Texto> Textos { get; set; }
        public List<Permiso> Permisos { get; set; }
        public List<SentidoDePaso> SentidosDePaso { get; set; }
        public List<Configuracion> Configuracion { get; set; }
        public List<IncidenciaDiaria> IncidenciasDiarias { get; set; }
        public List<IncidenciaPorHoras> IncidenciasPorHoras { get; set; }
    }
}
