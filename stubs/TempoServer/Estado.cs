// Stand-in for the Tempo web API server: its state (users, catalogues, clock-ins, annotations...), kept in memory
// and seeded from the JSON data file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace TempoServer
{
    public class Fila
    {
        public int Id { get; set; }
        public string Valor { get; set; }
    }

    public class Permiso
    {
        public int Id { get; set; }
        public int Valor { get; set; }
    }

    public class Elemento
    {
        public int Id { get; set; }
        public string Nombre { get; set; }
        public string Color { get; set; }
        public string Nemo { get; set; }
    }

    public class Idioma
    {
        public string Cultura { get; set; }
        public string Nombre { get; set; }
    }

    public class VersionApi
    {
        public int Api { get; set; }
        public string Assembly { get; set; }
        public bool WebApiInBreak { get; set; }
    }

    public class OpenIdDatos
    {
        public string Usuario { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public int DuracionToken { get; set; }
    }

    public class Coordenadas
    {
        public double Longitud { get; set; }
        public double Latitud { get; set; }
        public int Precision { get; set; }
        public string Direccion { get; set; }
    }

    public class Documento
    {
        public int CodigoInterno { get; set; }
        public string NombreDocumento { get; set; }
        public byte[] Datos { get; set; }
        public string ContentType { get; set; }
        public Guid Identificador { get; set; }
    }

    public class Historico
    {
        public DateTime Fecha { get; set; }
        public string Nombre { get; set; }
        public string Apellidos { get; set; }
        public string Comentario { get; set; }
        public int TipoValidacion { get; set; }
    }

    public class Contacto
    {
        public int Id { get; set; }
        public string Nombre { get; set; }
        public string Apellidos { get; set; }
        public List<string> TelefonosMovil { get; set; }
    }

    /// <summary>Usuario de Tempo o visita/externo presente (TipoPersona 1/2).</summary>
    public class Persona
    {
        public int Id { get; set; }
        public int TipoPersona { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string Idioma { get; set; }
        public string Nombre { get; set; }
        public string Apellidos { get; set; }
        public string Comentario { get; set; }
        public string Departamento { get; set; }
        public int? PaginaInicial { get; set; }
        public int? ResponsableId { get; set; }
        public int? ValidadorId { get; set; }
        public List<Permiso> Permisos { get; set; } = new();
        public List<string> Emails { get; set; } = new();
        public List<string> TelefonosMovil { get; set; } = new();
        public List<string> TelefonosEmpresa { get; set; } = new();
        public string Horario { get; set; }
        public byte[] Foto { get; set; }
        public string PuntoReunionId { get; set; }
        public bool Presente { get; set; }
        public List<Contacto> Contactos { get; set; } = new();
        public DateTime? FechaUltimoCalculoAcumulados { get; set; }
        public List<JsonElement> Variables { get; set; } = new();

        public string NombreCompleto => $"{Nombre} {Apellidos}";
    }

    public class Marcaje
    {
        public int? IdEtempo { get; set; }
        public int? IdMillenium { get; set; }
        public int UID { get; set; }
        public int SentidoId { get; set; }
        public DateTime? Fecha { get; set; }
        public Coordenadas Coordenadas { get; set; }
        public int? IncidenciaId { get; set; }
        public int? TareaId { get; set; }
        public string Comentario { get; set; }
        public Documento Documento { get; set; }
        public Guid? DocumentoId { get; set; }
        public bool Manual { get; set; }
        public int Estado { get; set; }
        public DateTime? FechaSolicitud { get; set; }
        public string Terminal { get; set; }
        public List<Historico> Historico { get; set; } = new();
        /// <summary>Si se puede justificar (eEstadoJustificado) y cómo va su justificación; qué no puede cambiar el usuario.</summary>
        public int Justificable { get; set; }
        public int? Justificado { get; set; }
        public bool DeshabilitarIncidencia { get; set; }
        public bool DeshabilitarTarea { get; set; }
    }

    public class Anotacion
    {
        public int Id { get; set; }
        public int UsuarioId { get; set; }
        public int TipoAnotacion { get; set; }
        public int ConceptoId { get; set; }
        public DateTime FechaSolicitud { get; set; }
        public DateTime FechaInicio { get; set; }
        public DateTime? FechaFin { get; set; }
        public int HoraInicio { get; set; }
        public int HoraFin { get; set; }
        public int Estado { get; set; }
        public string Comentario { get; set; }
        public Guid? DocumentoId { get; set; }
        public int Origen { get; set; }
        public List<Historico> Historico { get; set; } = new();
    }

    public class PuntoReunion
    {
        public string Id { get; set; }
        public string Nombre { get; set; }
    }

    public class Estado
    {
        public const int Movimiento = 1, Incidencia = 7, IncidenciaPorHoras = 11;
        public const int Pendiente = 1, Aprobado = 2, Denegado = 3, Eliminado = 4;
        public static readonly int[] EstadosPendientes = { 1, 5, 6, 7 };

        public static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

        public VersionApi Version { get; set; }
        public OpenIdDatos OpenId { get; set; }
        public List<Fila> Configuracion { get; set; } = new();
        public List<Idioma> Idiomas { get; set; } = new();
        public Dictionary<string, Dictionary<string, string>> Textos { get; set; } = new();
        public List<Elemento> Incidencias { get; set; } = new();
        public List<Elemento> IncidenciasDiarias { get; set; } = new();
        public List<Elemento> IncidenciasPorHoras { get; set; } = new();
        public List<Elemento> Tareas { get; set; } = new();
        public List<Elemento> SentidosDePaso { get; set; } = new();
        public List<DateTime> Festivos { get; set; } = new();
        public List<Persona> Personas { get; set; } = new();
        public List<PuntoReunion> PuntosReunion { get; set; } = new();
        public bool ListadoPresentesLanzado { get; set; }
        public bool TerminalesPermitenDesconfirmarTodos { get; set; }
        public List<string> Confirmados { get; set; } = new();
        public List<Marcaje> Marcajes { get; set; } = new();
        public List<Anotacion> Anotaciones { get; set; } = new();
        public List<Documento> Documentos { get; set; } = new();
        public byte[] PoliticaPrivacidad { get; set; }

        public static Estado Cargar(string ruta)
        {
            return JsonSerializer.Deserialize<Estado>(File.ReadAllText(ruta), Json);
        }

        public static DateTime Ahora => DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Unspecified);

        public IEnumerable<Persona> Usuarios => Personas.Where(p => p.TipoPersona == 0);

        public Persona Usuario(int id) => Usuarios.FirstOrDefault(u => u.Id == id);

        public Persona Usuario(string username) => Usuarios.FirstOrDefault(u => string.Equals(u.Username, username, StringComparison.OrdinalIgnoreCase));

        public string Opcion(int id) => Configuracion.FirstOrDefault(c => c.Id == id)?.Valor;

        public Marcaje UltimoMarcaje(int usuarioId) => Marcajes.Where(m => m.UID == usuarioId && m.Estado != Eliminado && m.Estado != Denegado).OrderBy(m => m.Fecha).LastOrDefault();

        /// <summary>Un usuario está presente si su último marcaje es de entrada; una visita, según los datos.</summary>
        public bool EstaPresente(Persona p) => p.TipoPersona == 0 ? UltimoMarcaje(p.Id)?.SentidoId == 2 : p.Presente;

        public Elemento Concepto(int tipoAnotacion, int id) =>
            (tipoAnotacion == IncidenciaPorHoras ? IncidenciasPorHoras : IncidenciasDiarias).FirstOrDefault(c => c.Id == id);

        /// <summary>Guarda el documento recibido (datos en base64) y devuelve su identificador.</summary>
        public Guid? GuardarDocumento(Documento documento)
        {
            if (documento?.Datos == null)
            {
                return documento?.Identificador is Guid g && g != Guid.Empty ? g : null;
            }
            documento.Identificador = Guid.NewGuid();
            documento.CodigoInterno = Documentos.Count + 1;
            Documentos.Add(documento);
            return documento.Identificador;
        }

        public Documento Documento(Guid? id) => id == null ? null : Documentos.FirstOrDefault(d => d.Identificador == id);
    }
}
