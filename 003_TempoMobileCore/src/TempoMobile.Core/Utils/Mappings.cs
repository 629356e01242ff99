/*
 * Registers AutoMapper maps from each web-client model to the core model with the same name, and
 * AutoMapper matches their members by name.
 */
using AutoMapper;

namespace TempoMobile.Core
{
    public class Mappings : Profile
    {
        public Mappings()
        {
            // Every map here except the last one runs in a single direction, from the web-client
            // type to the core type.
            CreateMap<WebClient.PCL.Models.ConfiguracionApp, Models.ConfiguracionApp>();
            CreateMap<WebClient.PCL.Models.Credenciales, Models.Credenciales>();
            CreateMap<WebClient.PCL.Models.UsuarioBaseModel, Models.UsuarioBaseModel>();
            CreateMap<WebClient.PCL.Models.Idioma, Models.Idioma>();
            CreateMap<WebClient.PCL.Models.Incidencia, Models.Incidencia>();
            CreateMap<WebClient.PCL.Models.IncidenciaDiaria, Models.IncidenciaDiaria>();
            CreateMap<WebClient.PCL.Models.IncidenciaPorHoras, Models.IncidenciaPorHoras>();
            CreateMap<WebClient.PCL.Models.Tarea, Models.Tarea>();
            CreateMap<WebClient.PCL.Models.Texto, Models.Texto>();
            CreateMap<WebClient.PCL.Models.Permiso, Models.Permiso>();
            CreateMap<WebClient.PCL.Models.SentidoDePaso, Models.SentidoDePaso>();
            CreateMap<WebClient.PCL.Models.Configuracion, Models.Configuracion>();
            CreateMap<WebClient.PCL.Models.Recursos, Models.Recursos>();
            CreateMap<WebClient.PCL.Models.Usuario, Models.Usuario>();
            // Credenciales is mapped again with ReverseMap, which also registers the core-to-web
            // direction for that type.
            CreateMap<WebClient.PCL.Models.Credenciales, Models.Credenciales>().ReverseMap();
        }
    }
}
