// Stand-in for the Tempo web API server (and, in OpenId.cs, its OpenID provider), which can't be had here.
// Start: dotnet run --project stubs/TempoServer -- --urls http://127.0.0.1:PORT [--data path/to/data.json]
// Serves the endpoints Tempo Mobile calls, on in-memory state seeded from data.json beside it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using TempoServer;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var E = Estado.Cargar(builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data.json"));
var oidc = new ProveedorOpenId(E);
var pascal = new JsonSerializerOptions { PropertyNamingPolicy = null };
var turno = new SemaphoreSlim(1);
var app = builder.Build();

#region Utilidades

IResult Error(int status, string mensaje) => Results.Json(new { message = mensaje }, statusCode: status);

Persona U(HttpContext c) => (Persona)c.Items["usuario"];

string Servidor(HttpRequest r) => $"{r.Scheme}://{r.Host}{r.PathBase}";

IEnumerable<Fila> ConfiguracionPara(HttpRequest r) => E.Configuracion.Select(c => new Fila { Id = c.Id, Valor = c.Valor?.Replace("{servidor}", Servidor(r)) });

// Fechas de la consulta: las del marcaje llegan como medianoche UTC del día local; las de anotaciones, convertidas a UTC.
DateTime Dia(string s) => DateTime.Parse(s.Replace(' ', '+'), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind).Date;
DateTime Local(string s) => DateTime.SpecifyKind(DateTime.Parse(s.Replace(' ', '+'), CultureInfo.InvariantCulture), DateTimeKind.Unspecified);
DateTime SinZona(DateTime d) => DateTime.SpecifyKind(d, DateTimeKind.Unspecified);

bool EnEstado(int estado, int filtro) => filtro switch
{
    1 => Estado.EstadosPendientes.Contains(estado),
    2 => estado == Estado.Aprobado,
    3 => estado == Estado.Denegado,
    4 => estado == Estado.Eliminado,
    _ => true
};

(List<T> pagina, object criterio) Paginar<T>(IEnumerable<T> elementos, Criterio c)
{
    c ??= new Criterio(1, 40, 0, true, null);
    var todos = elementos.ToList();
    int page = Math.Max(c.Page, 1), tam = c.PageCount > 0 ? c.PageCount : 40;
    var pagina = todos.Skip((page - 1) * tam).Take(tam).ToList();
    return (pagina, new { page = page + 1, pageCount = tam, total = todos.Count, isAscending = c.IsAscending, sortFieldName = c.SortFieldName });
}

bool Contiene(string filtro, params string[] textos) => string.IsNullOrEmpty(filtro) || textos.Any(t => t?.Contains(filtro, StringComparison.OrdinalIgnoreCase) == true);

object DocumentoJson(Guid? id) => E.Documento(id) is Documento d ? new { d.CodigoInterno, d.NombreDocumento, d.ContentType, d.Identificador } : null;

string ColorEstado(int estado) => estado switch { Estado.Aprobado => "#4CAF50", Estado.Denegado => "#F44336", Estado.Eliminado => "#9E9E9E", _ => "#FF9800" };

#endregion

#region Proyecciones

object UsuarioJson(Persona u) => new
{
    usuarioId = u.Id, username = u.Username, email = u.Email, idioma = u.Idioma, nombreCompleto = u.NombreCompleto,
    comentario = u.Comentario, nombre = u.Nombre, paginaInicial = u.PaginaInicial
};

object MarcajeJson(Marcaje m) => new
{
    idEtempo = m.IdEtempo, idMillenium = m.IdMillenium, uid = m.UID, sentidoId = m.SentidoId, fecha = m.Fecha, coordenadas = m.Coordenadas,
    incidenciaId = m.IncidenciaId, incidenciaNombre = E.Incidencias.FirstOrDefault(i => i.Id == m.IncidenciaId)?.Nombre,
    tareaId = m.TareaId, tareaNombre = E.Tareas.FirstOrDefault(t => t.Id == m.TareaId)?.Nombre, comentario = m.Comentario,
    documento = DocumentoJson(m.DocumentoId), estado = m.Estado, justificable = m.Justificable, justificado = m.Justificado, colorEstadoMarcaje = ColorEstado(m.Estado),
    manual = m.Manual, fechaSolicitud = m.FechaSolicitud, historico = m.Historico, origen = 3, deshabilitarIncidencia = m.DeshabilitarIncidencia, deshabilitarTarea = m.DeshabilitarTarea,
    personaCI = (int?)m.UID // the clock-in's owner as a person of the team (its validation detail shows their photo)
};

// Anotaciones en PascalCase: los convertidores de la app leen "TipoAnotacion" y "Aplicacion" tal cual.
object AnotacionJson(Anotacion a, bool detalle, DateTime? dia = null)
{
    var solicitante = E.Usuario(a.UsuarioId);
    var concepto = a.TipoAnotacion == Estado.Movimiento ? E.Incidencias.FirstOrDefault(i => i.Id == a.ConceptoId) : E.Concepto(a.TipoAnotacion, a.ConceptoId);
    var marcaje = a.TipoAnotacion == Estado.Movimiento ? E.Marcajes.FirstOrDefault(m => m.IdEtempo == a.Id) : null;
    return new
    {
        a.Id, UsuarioId = (int?)a.UsuarioId, a.FechaSolicitud, a.FechaInicio, a.FechaFin, a.Estado, a.Comentario, a.ConceptoId,
        PersonaCI = (int?)a.UsuarioId, // the requester as a person of the team (the validation detail shows their photo: api/equipo/{u}/imagen/{id})
        ConceptoNombre = concepto?.Nombre, ConceptoColor = concepto?.Color, ConceptoNemo = concepto?.Nemo,
        solicitante?.Nombre, solicitante?.Apellidos, Documento = DocumentoJson(a.DocumentoId), a.Origen,
        // Su justificación (eEstadoJustificado): aprobada, justificada (2); si no, pendiente de justificar (1).
        Justificado = a.Estado == Estado.Aprobado ? 2 : 1,
        TieneValidaciones = a.Historico.Count > 0, PermitirEliminar = Estado.EstadosPendientes.Contains(a.Estado) || a.Estado == Estado.Aprobado,
        a.TipoAnotacion, Aplicacion = 2, Fecha = a.FechaInicio, Date = dia ?? a.FechaInicio, a.HoraInicio, a.HoraFin, CreadorId = a.UsuarioId,
        PersistidoEn = a.Estado == Estado.Aprobado ? a.Historico.LastOrDefault()?.Fecha ?? a.FechaSolicitud : (DateTime?)null,
        ValidadorAsignadoId = solicitante?.ValidadorId, SentidoPaso = marcaje?.SentidoId,
        Historico = detalle ? a.Historico : null
    };
}

bool Cubre(Anotacion a, DateTime dia) => a.FechaInicio.Date <= dia && (a.FechaFin ?? a.FechaInicio).Date >= dia;

List<object> ResultadosDia(Persona u, DateTime desde, DateTime hasta)
{
    var resultados = new List<object>();
    for (var dia = desde.Date; dia <= hasta.Date; dia = dia.AddDays(1))
    {
        var ganadora = E.Anotaciones.LastOrDefault(a => a.UsuarioId == u.Id && a.TipoAnotacion == Estado.Incidencia
            && (a.Estado == Estado.Aprobado || Estado.EstadosPendientes.Contains(a.Estado)) && Cubre(a, dia));
        bool festivo = E.Festivos.Any(f => f.Date == dia);
        if (festivo || ganadora != null)
        {
            resultados.Add(new { Fecha = dia, Festivo = festivo, AnotacionIncidenciaGanadoraId = ganadora?.Id });
        }
    }
    return resultados;
}

object PersonaJson(Persona p) => new
{
    id = p.Id, usuarioId = p.TipoPersona == 0 ? p.Id : (int?)null, nombre = p.Nombre, apellidos = p.Apellidos, comentario = p.Comentario,
    departamento = p.Departamento, estadoDePresencia = E.EstaPresente(p) ? 1 : 0, tieneFoto = p.Foto != null, tipoPersona = p.TipoPersona
};

Dictionary<string, object> PersonaDetalleJson(Persona p)
{
    var hoy = Estado.Ahora.Date;
    var anotaciones = E.Anotaciones.Where(a => a.UsuarioId == p.Id && a.Estado == Estado.Aprobado && Cubre(a, hoy)).ToList();
    var diaria = anotaciones.LastOrDefault(a => a.TipoAnotacion == Estado.Incidencia);
    var ultimo = E.UltimoMarcaje(p.Id);
    var detalle = JsonSerializer.SerializeToElement(PersonaJson(p), Estado.Json).Deserialize<Dictionary<string, object>>();
    detalle["emails"] = p.Emails;
    detalle["telefonosMovil"] = p.TelefonosMovil;
    detalle["telefonosEmpresa"] = p.TelefonosEmpresa;
    detalle["horarioReal"] = p.Horario;
    detalle["anotacionIncidencia"] = diaria == null ? null : new { incidencia = E.Concepto(diaria.TipoAnotacion, diaria.ConceptoId)?.Nombre, fechaInicio = diaria.FechaInicio, fechaFin = diaria.FechaFin };
    detalle["anotacionesIncideciaPorHoras"] = anotaciones.Where(a => a.TipoAnotacion == Estado.IncidenciaPorHoras).Select(a => new
    {
        incidencia = E.Concepto(a.TipoAnotacion, a.ConceptoId)?.Nombre, fechaInicio = a.FechaInicio, fechaFin = a.FechaFin, horaInicio = a.HoraInicio, horaFin = a.HoraFin
    });
    detalle["ultimoMarcaje"] = ultimo == null ? null : new
    {
        id = ultimo.IdEtempo, fecha = ultimo.Fecha, sentidoPaso = ultimo.SentidoId, incidencia = E.Incidencias.FirstOrDefault(i => i.Id == ultimo.IncidenciaId)?.Nombre,
        terminal = ultimo.Terminal ?? "Tempo Mobile", tarea = E.Tareas.FirstOrDefault(t => t.Id == ultimo.TareaId)?.Nombre,
        marcajeGeolocalizado = ultimo.Coordenadas != null, latitud = ultimo.Coordenadas?.Latitud, longitud = ultimo.Coordenadas?.Longitud, precision = ultimo.Coordenadas?.Precision
    };
    detalle["personasDeContacto"] = p.Contactos;
    return detalle;
}

#endregion

#region Validaciones

string Validar(Persona validador, int id, int tipoAnotacion, int tipoValidacion, string comentario)
{
    var a = E.Anotaciones.FirstOrDefault(x => x.Id == id && x.TipoAnotacion == tipoAnotacion);
    if (a == null || E.Usuario(a.UsuarioId)?.ValidadorId != validador.Id)
    {
        return "La anotación no existe o no le corresponde validarla.";
    }
    if (!Estado.EstadosPendientes.Contains(a.Estado))
    {
        return "La anotación ya está validada.";
    }
    if (tipoValidacion != 1 && tipoValidacion != 2)
    {
        return "Tipo de validación no válido.";
    }
    a.Estado = tipoValidacion == 1 ? Estado.Aprobado : Estado.Denegado;
    a.Historico.Add(new Historico { Fecha = Estado.Ahora, Nombre = validador.Nombre, Apellidos = validador.Apellidos, Comentario = comentario, TipoValidacion = tipoValidacion });
    if (E.Marcajes.FirstOrDefault(m => a.TipoAnotacion == Estado.Movimiento && m.IdEtempo == a.Id) is Marcaje marcaje)
    {
        marcaje.Estado = a.Estado;
        marcaje.Historico = a.Historico;
    }
    return null;
}

IEnumerable<Anotacion> Recientes(IEnumerable<Anotacion> anotaciones, int filtro) => anotaciones.Where(a => EnEstado(a.Estado, filtro)).OrderByDescending(a => a.FechaSolicitud);

#endregion

oidc.Mapear(app);

app.MapGet("/api/version", () => E.Version);
app.MapGet("/api/config", (HttpRequest r) => ConfiguracionPara(r));

app.MapPost("/account/login", (HttpContext c, Credenciales cred) =>
{
    Persona u;
    if (string.IsNullOrEmpty(cred.Password) && c.Request.Headers.Authorization.ToString().StartsWith("Bearer ") && oidc.Autenticar(c, out _) is Persona porToken)
    {
        u = string.Equals(porToken.Username, cred.Username, StringComparison.OrdinalIgnoreCase) ? porToken : null;
    }
    else
    {
        u = E.Usuario(cred.Username ?? "");
        u = u != null && !string.IsNullOrEmpty(cred.Password) && u.Password == cred.Password ? u : null;
    }
    return u == null ? Error(401, "Usuario o contraseña incorrectos.") : Results.Json(UsuarioJson(u));
});

// Todo lo demás exige la autorización Basic (usuario:contraseña) o el Bearer emitido por el proveedor OpenID; de uno en uno.
var api = app.MapGroup("").AddEndpointFilter(async (ctx, next) =>
{
    var c = ctx.HttpContext;
    if (oidc.Autenticar(c, out var error) is not Persona u)
    {
        return error;
    }
    c.Items["usuario"] = u;
    await turno.WaitAsync();
    try
    {
        return await next(ctx);
    }
    finally
    {
        turno.Release();
    }
});

api.MapPost("/account/logout", () => Results.Ok());

#region Recursos y perfil

api.MapGet("/api/recursos/{u}", (HttpContext c) =>
{
    var u = U(c);
    var cultura = E.Textos.ContainsKey(u.Idioma ?? "") ? u.Idioma : E.Idiomas.First().Cultura;
    return new
    {
        hora = Estado.Ahora, idiomas = E.Idiomas, incidencias = E.Incidencias, incidenciasDiarias = E.IncidenciasDiarias,
        incidenciasPorHoras = E.IncidenciasPorHoras, tareas = E.Tareas, sentidosDePaso = E.SentidosDePaso, permisos = u.Permisos,
        textos = E.Textos[cultura].Select(t => new { id = t.Key, valor = t.Value, cultura }), configuracion = ConfiguracionPara(c.Request)
    };
});

api.MapGet("/api/perfiles/{u}", (HttpContext c) => UsuarioJson(U(c)));

api.MapPut("/api/perfiles/{u}", (HttpContext c, Perfil p) =>
{
    var u = U(c);
    if (p.Password != null)
    {
        u.Password = p.Password;
        return Results.Ok();
    }
    if (string.IsNullOrEmpty(p.Username) || E.Usuarios.Any(o => o != u && string.Equals(o.Username, p.Username, StringComparison.OrdinalIgnoreCase)))
    {
        return Error(400, "El nombre de usuario no es válido o ya existe.");
    }
    if (p.Idioma != null && !E.Idiomas.Any(i => i.Cultura == p.Idioma))
    {
        return Error(400, "Idioma no disponible.");
    }
    (u.Username, u.Email, u.Idioma, u.Comentario, u.PaginaInicial) = (p.Username, p.Email, p.Idioma ?? u.Idioma, p.Comentario, p.PaginaInicial);
    return Results.Ok();
});

api.MapGet("/api/perfiles/{u}/imagen", (HttpContext c) => U(c).Foto is byte[] foto ? Results.Bytes(foto, "image/png") : Results.NotFound());

api.MapPost("/api/perfiles/{u}/imagen", async (HttpContext c) =>
{
    var fichero = c.Request.HasFormContentType ? (await c.Request.ReadFormAsync()).Files["image"] : null;
    if (fichero == null || fichero.Length == 0)
    {
        return Error(400, "No se ha recibido ninguna imagen.");
    }
    using var datos = new MemoryStream();
    await fichero.CopyToAsync(datos);
    U(c).Foto = datos.ToArray();
    return Results.Ok();
});

api.MapDelete("/api/perfiles/{u}/imagen", (HttpContext c) =>
{
    U(c).Foto = null;
    return Results.Ok();
});

// Sin política configurada, el servidor responde con la clave del texto de error (la app la trata como error 400).
api.MapGet("/api/perfiles/{u}/customlink", () =>
    string.IsNullOrEmpty(E.Opcion(13)) ? Results.Text("ap_error_PoliticaPrivacidadPDFPath_ValorDeConfiguracionNullOrEmpty")
    : E.PoliticaPrivacidad == null ? Results.Text("ap_error_PoliticaPrivacidadPDFPath_ElArchivoConfiguradoNoExiste")
    : Results.Bytes(E.PoliticaPrivacidad, "application/pdf"));

api.MapGet("/api/Documentos/{u}", (Guid documentoId) => E.Documento(documentoId) is Documento d ? Results.Bytes(d.Datos, d.ContentType) : Results.NotFound());
api.MapGet("/api/Documentos/{u}/thumbnail", (Guid documentoId) => E.Documento(documentoId) is Documento d ? Results.Bytes(d.Datos, d.ContentType) : Results.NotFound());

#endregion

#region Marcajes

api.MapGet("/api/marcajes/{u}/hora", () => Estado.Ahora);

api.MapPost("/api/marcajes", (HttpContext c, Marcaje m) =>
{
    var u = U(c);
    if (m.UID != u.Id)
    {
        return Error(403, "No puede marcar por otro usuario.");
    }
    if (!E.SentidosDePaso.Any(s => s.Id == m.SentidoId) || (m.IncidenciaId != null && !E.Incidencias.Any(i => i.Id == m.IncidenciaId))
        || (m.TareaId != null && !E.Tareas.Any(t => t.Id == m.TareaId)))
    {
        return Error(400, "Sentido, incidencia o tarea no válidos.");
    }
    m.Manual = m.Fecha != null;
    m.Fecha = m.Manual ? SinZona(m.Fecha.Value) : Estado.Ahora;
    m.FechaSolicitud = Estado.Ahora;
    m.IdEtempo = E.Marcajes.Select(x => x.IdEtempo ?? 0).DefaultIfEmpty().Max() + 1;
    m.DocumentoId = E.GuardarDocumento(m.Documento);
    m.Documento = null;
    m.Estado = m.Manual && u.ValidadorId != null ? Estado.Pendiente : Estado.Aprobado;
    E.Marcajes.Add(m);
    if (m.Estado == Estado.Pendiente)
    {
        E.Anotaciones.Add(new Anotacion
        {
            Id = m.IdEtempo.Value, UsuarioId = u.Id, TipoAnotacion = Estado.Movimiento, ConceptoId = m.IncidenciaId ?? 0, FechaSolicitud = m.FechaSolicitud.Value,
            FechaInicio = m.Fecha.Value, Estado = Estado.Pendiente, Comentario = m.Comentario, DocumentoId = m.DocumentoId, Origen = 3
        });
    }
    return Results.Json(true);
});

api.MapGet("/api/marcajes/{u}", (HttpContext c, int? idEtempo, int? idMillenium, string fechaFichaje, string fecha, string fechaInicio, string fechaFin) =>
{
    var u = U(c);
    var propios = E.Marcajes.Where(m => m.UID == u.Id).OrderBy(m => m.Fecha).ToList();
    if (idEtempo != null || idMillenium != null || fechaFichaje != null)
    {
        // Un marcaje suelto lo ve su dueño o su validador (detalle de una validación).
        var uno = E.Marcajes.Where(m => m.UID == u.Id || E.Usuario(m.UID)?.ValidadorId == u.Id).FirstOrDefault(m => (idEtempo != null && m.IdEtempo == idEtempo) || (idMillenium != null && m.IdMillenium == idMillenium))
            ?? propios.FirstOrDefault(m => fechaFichaje != null && m.Fecha?.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) == fechaFichaje);
        return uno == null ? Error(404, "El marcaje no existe.") : Results.Json(MarcajeJson(uno));
    }
    // Paginado: la semana que acaba en "fecha"; si no, los días de fechaInicio a fechaFin.
    var hasta = Dia(fecha ?? fechaFin ?? fechaInicio ?? DateTime.Today.ToString("o"));
    var desde = fecha != null ? hasta.AddDays(-6) : Dia(fechaInicio ?? fechaFin);
    var lista = propios.Where(m => m.Fecha?.Date >= desde && m.Fecha?.Date <= hasta && m.Estado != Estado.Eliminado).Select(MarcajeJson).ToList();
    return c.Request.Headers["api-version"] == "3" ? Results.Json(new { showHistory = true, marcajes = lista }) : Results.Json(lista);
});

api.MapPut("/api/marcajes", (HttpContext c, Marcaje cambios) =>
{
    var m = E.Marcajes.FirstOrDefault(x => x.UID == U(c).Id && ((cambios.IdEtempo != null && x.IdEtempo == cambios.IdEtempo) || (cambios.IdMillenium != null && x.IdMillenium == cambios.IdMillenium)));
    if (m == null)
    {
        return Error(404, "El marcaje no existe.");
    }
    (m.IncidenciaId, m.TareaId, m.Comentario) = (cambios.IncidenciaId, cambios.TareaId, cambios.Comentario);
    m.DocumentoId = cambios.Documento != null ? E.GuardarDocumento(cambios.Documento) : m.DocumentoId;
    return Results.Ok();
});

api.MapPost("/api/marcajes/{u}/marcajeconfirmacion", (Confirmacion conf) =>
{
    var clave = $"{conf.TipoPersona}:{conf.PersonaId}";
    if (!E.Personas.Any(p => p.Id == conf.PersonaId && p.TipoPersona == conf.TipoPersona))
    {
        return Error(404, "La persona no existe.");
    }
    if (!E.Confirmados.Contains(clave))
    {
        E.Confirmados.Add(clave);
    }
    return Results.Json(true);
});

api.MapDelete("/api/marcajes/{u}", (int personaId, int tipoPersona) =>
{
    E.Confirmados.Remove($"{tipoPersona}:{personaId}");
    return Results.Ok();
});

#endregion

#region Anotaciones y validaciones

api.MapGet("/api/anotaciones/{u}", (HttpContext c, string fechaInicio, string fechaFin, int? anotacionId, int? tipoAnotacion) =>
{
    var u = U(c);
    if (anotacionId != null)
    {
        var a = E.Anotaciones.FirstOrDefault(x => x.Id == anotacionId && x.TipoAnotacion == tipoAnotacion && (x.UsuarioId == u.Id || E.Usuario(x.UsuarioId)?.ValidadorId == u.Id));
        return a == null
            ? Results.Json(new { ErrorMessage = "La anotación no existe." }, pascal)
            : Results.Json(new { ErrorMessage = (string)null, Annotation = AnotacionJson(a, true) }, pascal);
    }
    DateTime desde = Local(fechaInicio), hasta = Local(fechaFin);
    var anotaciones = E.Anotaciones.Where(a => a.UsuarioId == u.Id && a.TipoAnotacion != Estado.Movimiento && a.Estado != Estado.Eliminado
        && a.FechaInicio.Date <= hasta && (a.FechaFin ?? a.FechaInicio).Date >= desde.Date);
    // La agenda pinta cada anotación en su "Date": una entrada por día que cubre dentro del rango.
    var dias = Enumerable.Range(0, (hasta.Date - desde.Date).Days + 1).Select(i => desde.Date.AddDays(i)).ToList();
    return Results.Json(new { Annotations = anotaciones.SelectMany(a => dias.Where(d => Cubre(a, d)).Select(d => AnotacionJson(a, false, d))), ResultadosDia = ResultadosDia(u, desde, hasta) }, pascal);
});

api.MapPost("/api/anotaciones/{u}", (HttpContext c, SolicitudAnotacion s) =>
{
    var u = U(c);
    var resultados = new List<object>();
    foreach (var id in s.Ids ?? new List<int> { u.Id })
    {
        var persona = E.Usuario(id);
        var fin = SinZona(s.FechaFin ?? s.FechaInicio);
        var concepto = E.Concepto(s.TipoAnotacion, s.ConceptoId);
        string mensaje = persona == null || (persona != u && persona.ResponsableId != u.Id) ? "No puede solicitar anotaciones para esa persona."
            : concepto == null || (s.TipoAnotacion != Estado.Incidencia && s.TipoAnotacion != Estado.IncidenciaPorHoras) ? "La incidencia no es válida."
            : fin.Date < s.FechaInicio.Date ? "La fecha de fin es anterior a la de inicio."
            : s.TipoAnotacion == Estado.IncidenciaPorHoras && s.HoraFin <= s.HoraInicio ? "La hora de fin debe ser posterior a la de inicio."
            : E.Anotaciones.Any(a => a.UsuarioId == id && a.TipoAnotacion == s.TipoAnotacion && (a.Estado == Estado.Aprobado || Estado.EstadosPendientes.Contains(a.Estado))
                && a.FechaInicio.Date <= fin.Date && (a.FechaFin ?? a.FechaInicio).Date >= s.FechaInicio.Date
                && (s.TipoAnotacion == Estado.Incidencia || (a.HoraInicio < s.HoraFin && a.HoraFin > s.HoraInicio))) ? "Ya existe una anotación en esas fechas."
            : null;
        Anotacion nueva = null;
        if (mensaje == null)
        {
            nueva = new Anotacion
            {
                Id = E.Anotaciones.Where(a => a.TipoAnotacion == s.TipoAnotacion).Select(a => a.Id).DefaultIfEmpty().Max() + 1,
                UsuarioId = id, TipoAnotacion = s.TipoAnotacion, ConceptoId = s.ConceptoId, FechaSolicitud = Estado.Ahora,
                FechaInicio = SinZona(s.FechaInicio), FechaFin = s.FechaFin == null ? null : fin, HoraInicio = s.HoraInicio, HoraFin = s.HoraFin,
                Estado = persona.ValidadorId != null ? Estado.Pendiente : Estado.Aprobado, Comentario = s.Comentario,
                DocumentoId = E.GuardarDocumento(s.Documento), Origen = s.OrigenAnotacion
            };
            E.Anotaciones.Add(nueva);
        }
        resultados.Add(new
        {
            SolicitudRealizada = nueva != null, Anotacion = nueva == null ? null : AnotacionJson(nueva, false),
            ResultadosDia = persona == null ? null : ResultadosDia(persona, SinZona(s.FechaInicio), fin), Mensaje = mensaje
        });
    }
    return Results.Json(new { Annotations = resultados }, pascal);
});

api.MapPut("/api/anotaciones/{u}", (HttpContext c, SolicitudAnotacion s) =>
{
    var a = E.Anotaciones.FirstOrDefault(x => x.Id == s.AnotacionId && x.TipoAnotacion == s.TipoAnotacion && x.UsuarioId == U(c).Id);
    if (a == null)
    {
        return Error(404, "La anotación no existe.");
    }
    a.DocumentoId = E.GuardarDocumento(s.Documento);
    return Results.Json(new { Annotation = AnotacionJson(a, false) }, pascal);
});

api.MapDelete("/api/anotaciones/{u}", (HttpContext c, int anotacionId, int tipoAnotacion) =>
{
    var a = E.Anotaciones.FirstOrDefault(x => x.Id == anotacionId && x.TipoAnotacion == tipoAnotacion && x.UsuarioId == U(c).Id);
    if (a == null || !(Estado.EstadosPendientes.Contains(a.Estado) || a.Estado == Estado.Aprobado))
    {
        return Error(400, "La anotación no existe o no se puede eliminar.");
    }
    a.Estado = Estado.Eliminado;
    if (E.Marcajes.FirstOrDefault(m => tipoAnotacion == Estado.Movimiento && m.IdEtempo == a.Id) is Marcaje marcaje)
    {
        marcaje.Estado = Estado.Eliminado;
    }
    return Results.Json(new { id = a.Id, estado = a.Estado });
});

api.MapPost("/api/consultas/{u}/validaciones", (HttpContext c, int statesToShow, ListaRequest req) =>
{
    var (pagina, criterio) = Paginar(Recientes(E.Anotaciones.Where(a => a.UsuarioId == U(c).Id), statesToShow), req.PagedCriteria);
    return Results.Json(new { Annotations = pagina.Select(a => AnotacionJson(a, false)), PagedCriteria = criterio }, pascal);
});

api.MapGet("/api/consultas/{u}/variables", (HttpContext c) =>
    new { errorMessage = (string)null, fechaUltimoCalculoAcumulados = U(c).FechaUltimoCalculoAcumulados, variables = U(c).Variables });

api.MapGet("/api/validacion/{u}/validacionespendientes", (HttpContext c) =>
    new { pendingValidations = E.Anotaciones.Count(a => Estado.EstadosPendientes.Contains(a.Estado) && E.Usuario(a.UsuarioId)?.ValidadorId == U(c).Id) });

api.MapPost("/api/validacion/{u}/validaciones", (HttpContext c, int statesToShow, ListaRequest req) =>
{
    var u = U(c);
    var aValidar = E.Anotaciones.Where(a => E.Usuario(a.UsuarioId) is Persona p && p.ValidadorId == u.Id
        && Contiene(req.TextFilter, p.Nombre, p.Apellidos, E.Concepto(a.TipoAnotacion, a.ConceptoId)?.Nombre));
    var (pagina, criterio) = Paginar(Recientes(aValidar, statesToShow), req.PagedCriteria);
    return Results.Json(new { Annotations = pagina.Select(a => AnotacionJson(a, false)), PagedCriteria = criterio }, pascal);
});

api.MapPost("/api/validacion/{u}/validar", (HttpContext c, Validacion v) =>
{
    var mensaje = Validar(U(c), v.Id, v.TipoAnotacion, v.TipoValidacion, v.Comentario);
    return new { errorMessage = mensaje, validationErrors = mensaje == null ? new object[0] : new object[] { new { id = v.Id, tipoAnotacion = v.TipoAnotacion, mensaje } } };
});

api.MapPost("/api/validacion/{u}/masivo", (HttpContext c, ValidacionMasiva v) =>
{
    var errores = (v.Validations ?? new List<Validacion>())
        .Select(x => new { id = x.Id, tipoAnotacion = x.TipoAnotacion, mensaje = Validar(U(c), x.Id, x.TipoAnotacion, v.TipoValidacion, v.Comentario) })
        .Where(x => x.mensaje != null).ToList();
    return new { errorMessage = (string)null, validationErrors = errores };
});

#endregion

#region Equipo, bloc y personas presentes

IResult Lista(HttpContext c, int estado, ListaRequest req, bool soloEquipo)
{
    var u = U(c);
    var personas = E.Usuarios.Where(p => p != u && (!soloEquipo || p.ResponsableId == u.Id) && (estado == 2 || E.EstaPresente(p) == (estado == 1))
        && Contiene(req.TextFilter, p.Nombre, p.Apellidos, p.Departamento));
    var ascendente = req.PagedCriteria?.IsAscending ?? true;
    Func<Persona, string> clave = req.PagedCriteria?.SortFieldName == "Nombre" ? p => p.Nombre : p => p.Apellidos;
    var (pagina, criterio) = Paginar(ascendente ? personas.OrderBy(clave) : personas.OrderByDescending(clave), req.PagedCriteria);
    return Results.Json(new { personas = pagina.Select(PersonaJson), pagedCriteria = criterio });
}

api.MapPost("/api/equipo/{u}", (HttpContext c, int estado, ListaRequest req) => Lista(c, estado, req, true));
api.MapPost("/api/bloc/{u}", (HttpContext c, int estado, ListaRequest req) => Lista(c, estado, req, false));

api.MapGet("/api/equipo/{u}/persona/{id}", (int id) => E.Usuario(id) is Persona p ? Results.Json(PersonaDetalleJson(p)) : Error(404, "La persona no existe."));

api.MapGet("/api/equipo/{u}/imagen/{personaId}", (int personaId) =>
    E.Personas.FirstOrDefault(p => p.Id == personaId)?.Foto is byte[] foto ? Results.Bytes(foto, "image/png") : Results.NotFound());

api.MapGet("/api/personaspresentes/{u}", () => E.ListadoPresentesLanzado);

api.MapGet("/api/personaspresentes/{u}/tieneAccesoFinEmeregencia", () => E.TerminalesPermitenDesconfirmarTodos);

api.MapPost("/api/personaspresentes/{u}/desconfirmartodos", () =>
{
    E.Confirmados.Clear();
    return Results.Json(true);
});

bool Confirmada(Persona p) => E.Confirmados.Contains($"{p.TipoPersona}:{p.Id}");

api.MapGet("/api/personaspresentes/{u}/puntosreunion", () => new
{
    puntosReunion = E.PuntosReunion.Select(pr => new
    {
        id = pr.Id, nombre = pr.Nombre,
        pendientesConfirmacion = E.Personas.Count(p => p.PuntoReunionId == pr.Id && E.EstaPresente(p) && !Confirmada(p))
    })
});

api.MapPost("/api/personaspresentes/{u}/puntosreunion/{puntoId}", (string puntoId, PresentesRequest req) =>
{
    var presentes = E.Personas.Where(p => p.PuntoReunionId == puntoId && E.EstaPresente(p)).ToList();
    var (pagina, criterio) = Paginar(presentes.Where(p => Confirmada(p) == (req.EstadoConfirmacion == 1) && Contiene(req.TextFilter, p.Nombre, p.Apellidos, p.Departamento))
        .OrderBy(p => p.Apellidos), req.PagedCriteria);
    return new { personas = pagina.Select(PersonaJson), personasPresentes = presentes.Count, personasConfirmadas = presentes.Count(Confirmada), pagedCriteria = criterio };
});

api.MapGet("/api/personaspresentes/{u}/persona/{id}/tipo/{tipo}", (int id, int tipo) =>
    E.Personas.FirstOrDefault(p => p.Id == id && p.TipoPersona == tipo) is Persona p ? Results.Json(PersonaDetalleJson(p)) : Error(404, "La persona no existe."));

#endregion

app.Run();

record Credenciales(string Username, string Password);
record Perfil(int UsuarioId, string Username, string Password, string Email, string Idioma, string Comentario, int? PaginaInicial);
record Criterio(int Page, int PageCount, int Total, bool IsAscending, string SortFieldName);
record ListaRequest(string TextFilter, Criterio PagedCriteria);
record PresentesRequest(int EstadoConfirmacion, string TextFilter, Criterio PagedCriteria);
record Confirmacion(int PersonaId, int TipoPersona);
record Validacion(int Id, int TipoAnotacion, int TipoValidacion, string Comentario);
record ValidacionMasiva(List<Validacion> Validations, int TipoValidacion, string Comentario);
record SolicitudAnotacion(List<int> Ids, int OrigenAnotacion, int TipoAnotacion, DateTime FechaInicio, DateTime? FechaFin, int HoraInicio, int HoraFin,
    int ConceptoId, string Comentario, Documento Documento, int AnotacionId);
