/*
 * Drives the shared WebApiClient against a local HttpListener to check what each call sends and
 * how answers come back. Each test instance takes a free loopback port, points the client at it
 * and installs it as the static WebApiClientInstance. Atender then runs one client call and
 * answers its request with a chosen status, JSON body and optional WWW-Authenticate header. It
 * hands back the method, URL, headers and body it received. The login mode in
 * ConfiguracionSettings.TIPO_INICIO_SESION is static: each test sets it, and Dispose restores the
 * value read at construction.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Autofac;
using FenveRix.Bootstrapping;
using TempoMobile.Core.Enumerations;
using TempoMobile.Core.Services;
using TempoMobile.Core.Services.Interfaces;
using TempoMobile.WebClient;
using TempoMobile.WebClient.PCL.Exceptions;
using TempoMobile.WebClient.PCL.Models;
using Xunit;
using static TempoMobile.Core.TMSettings;

namespace TempoMobile.Tests
{
    // The shared WebApiClient instance and the settings are static: these tests run alone.
    [CollectionDefinition(nameof(BaseClientTests), DisableParallelization = true)]
    public class BaseClientCollection { }

    // Rules of part 002's BaseClient that every job rests on, against a listener on 127.0.0.1.
    [Collection(nameof(BaseClientTests))]
    public class BaseClientTests : IDisposable
    {
        /// <summary>
        /// A client whose login state and tokens are plain fields, so a test sets exactly the
        /// headers it expects to see sent.
        /// </summary>
        private sealed class Cliente : WebApiClient
        {
            public bool Conectado;
            public string Token;
            public string IdToken;
            public override bool UsuarioConectado => Conectado;
            public override string AuthHeader => Token;
            public override string IdTokenHeader => IdToken;
            public override string GetTokensInfo() => string.Empty;
        }

        /// <summary>
        /// What the listener received: method and raw URL joined by a space, the headers, and the
        /// body text.
        /// </summary>
        private sealed class Peticion
        {
            public string Ruta;
            public NameValueCollection Cabeceras;
            public string Cuerpo;
        }

        private readonly HttpListener _listener = new HttpListener();
        private readonly Cliente _cliente = new Cliente();
        /// <summary>
        /// Read when the instance is built, before any test changes it, and restored in Dispose.
        /// </summary>
        private readonly int _tipoInicioSesion = ConfiguracionSettings.TIPO_INICIO_SESION;

        // A failed call is reported through CrashReport, which takes the app's IConfiguracionService from the container.
        static BaseClientTests()
        {
            // Builds a minimal container only when none exists, so one already set up elsewhere is
            // kept. The static property is set through reflection.
            if (Bootstrapper.Container == null)
            {
                var builder = new ContainerBuilder();
                builder.RegisterType<ConfigurationServiceSettings>().As<IConfiguracionService>();
                typeof(Bootstrapper).GetProperty(nameof(Bootstrapper.Container)).SetValue(null, builder.Build());
            }
        }

        public BaseClientTests()
        {
            // Binding to port 0 lets the system pick a free port. The TcpListener is stopped at
            // once so HttpListener can take the same port.
            var libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            int puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            // HttpListener prefixes must end with a slash.
            _listener.Prefixes.Add($"http://127.0.0.1:{puerto}/");
            _listener.Start();

            // The last text given here is the one a 401 later reports as UnauthorizedError.
            _cliente.Init($"http://127.0.0.1:{puerto}/TempoWebApi/", "Error general", "Sesión caducada");
            WebApiClient.WebApiClientInstance = _cliente;
        }

        public void Dispose()
        {
            ConfiguracionSettings.TIPO_INICIO_SESION = _tipoInicioSesion;
            _listener.Close();
        }

        // Answers the one request the call makes and returns what the server received (the call's exception, if any, is thrown).
        private async Task<Peticion> Atender(Func<Task> llamada, int estado, string cuerpo, string wwwAuthenticate = null)
        {
            // The context is requested before the call starts and raced against it. A call that
            // ends first made no request, so awaiting it rethrows its exception, or the method
            // throws. Only the first request is answered.
            var contexto = _listener.GetContextAsync();
            var tarea = llamada();
            if (await Task.WhenAny(contexto, tarea) == tarea)
            {
                await tarea;
                throw new InvalidOperationException("La llamada terminó sin pedir nada al servidor.");
            }
            // The request is read in full before the response is written.
            var ctx = await contexto;
            var peticion = new Peticion
            {
                Ruta = ctx.Request.HttpMethod + " " + ctx.Request.RawUrl,
                Cabeceras = ctx.Request.Headers,
                Cuerpo = new StreamReader(ctx.Request.InputStream).ReadToEnd()
            };
            ctx.Response.StatusCode = estado;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            if (wwwAuthenticate != null)
            {
                ctx.Response.AddHeader("WWW-Authenticate", wwwAuthenticate);
            }
            var bytes = Encoding.UTF8.GetBytes(cuerpo);
            await ctx.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
            ctx.Response.Close();
            // Awaited after the response is closed, so a call that throws on this answer throws
            // from Atender too.
            await tarea;
            return peticion;
        }

        [Fact]
        public async Task Credenciales_van_en_Basic_una_vez_conectado()
        {
            // In Forms mode, the login goes out with no Authorization header and later calls send
            // the token as Basic.
            ConfiguracionSettings.TIPO_INICIO_SESION = (int)ModoAutenticacion.Forms;

            Usuario usuario = null;
            var login = await Atender(async () => usuario = await _cliente.LoginClient.LoginAsync("ana", "clave"),
                200, "{\"UsuarioId\":7,\"Username\":\"ana\"}");
            Assert.Equal("POST /TempoWebApi/account/login", login.Ruta);
            // The credentials travel as a JSON body with lower-case keys, not in a header.
            Assert.Equal("{\"username\":\"ana\",\"password\":\"clave\"}", login.Cuerpo);
            Assert.Null(login.Cabeceras["Authorization"]);
            Assert.Equal(7, usuario.UsuarioId);

            _cliente.Conectado = true;
            _cliente.Token = Convert.ToBase64String(Encoding.UTF8.GetBytes("ana:clave"));
            var perfil = await Atender(() => _cliente.PerfilesClient.GetPerfil(7), 200, "{\"UsuarioId\":7}");
            Assert.Equal("GET /TempoWebApi/api/perfiles/7", perfil.Ruta);
            // The header is Basic followed by the token set above. Forms mode sends no
            // X-Tempo-Authorization.
            Assert.Equal("Basic YW5hOmNsYXZl", perfil.Cabeceras["Authorization"]);
            Assert.Null(perfil.Cabeceras["X-Tempo-Authorization"]);
        }

        [Fact]
        public async Task OpenId_manda_el_par_Bearer_salvo_a_version_y_config()
        {
            ConfiguracionSettings.TIPO_INICIO_SESION = (int)ModoAutenticacion.OpenID;
            // Conectado stays false here, yet both tokens go out as Bearer: the access token in
            // Authorization, the id token in X-Tempo-Authorization.
            _cliente.Token = "acceso";
            _cliente.IdToken = "identidad";

            var pendientes = await Atender(() => _cliente.AnotacionesClient.GetPendingValidationsCount(7), 200, "{\"PendingValidations\":3}");
            Assert.Equal("Bearer acceso", pendientes.Cabeceras["Authorization"]);
            Assert.Equal("Bearer identidad", pendientes.Cabeceras["X-Tempo-Authorization"]);

            WebApiVersion version = null;
            var peticion = await Atender(async () => version = await _cliente.VersionClient.GetVersionAsync(),
                200, "{\"Api\":2,\"Assembly\":\"9.0.0.0\"}");
            Assert.Equal("GET /TempoWebApi/api/version", peticion.Ruta);
            // The version call carries no Authorization, even with tokens set.
            Assert.Null(peticion.Cabeceras["Authorization"]);
            Assert.Equal("9.0.0.0", version.Assembly);
        }

        [Fact]
        public async Task Api_version_es_la_que_pide_cada_funcion()
        {
            ConfiguracionSettings.TIPO_INICIO_SESION = (int)ModoAutenticacion.Forms;
            _cliente.Conectado = true;
            _cliente.Token = "dG9rZW4=";

            var perfil = await Atender(() => _cliente.PerfilesClient.GetPerfil(7), 200, "{}");
            // Each endpoint sends its own api-version: profiles 1, pending validations 2,
            // clock-ins 3.
            Assert.Equal("1", perfil.Cabeceras["api-version"]);

            var pendientes = await Atender(() => _cliente.AnotacionesClient.GetPendingValidationsCount(7), 200, "{}");
            Assert.Equal("2", pendientes.Cabeceras["api-version"]);

            var marcaje = await Atender(() => _cliente.MarcajesClient.GetMarcaje(7, 15, null, new DateTime(2026, 3, 2, 8, 30, 0)), 200, "{}");
            // The null argument adds no query item. The date is sent as yyyy-MM-dd HH:mm with the
            // space escaped as %20.
            Assert.Equal("GET /TempoWebApi/api/marcajes/7?idEtempo=15&fechaFichaje=2026-03-02%2008:30", marcaje.Ruta);
            Assert.Equal("3", marcaje.Cabeceras["api-version"]);
        }

        [Fact]
        public async Task Un_error_del_servidor_llega_como_WebApiClientException_con_su_mensaje()
        {
            ConfiguracionSettings.TIPO_INICIO_SESION = (int)ModoAutenticacion.Forms;
            _cliente.Conectado = true;
            _cliente.Token = "dG9rZW4=";

            // Atender rethrows the call's exception after answering, so ThrowsAsync wraps Atender
            // itself.
            var rechazo = await Assert.ThrowsAsync<WebApiClientException>(() =>
                Atender(() => _cliente.MarcajesClient.AddMarcajeAsync(new Marcaje()), 400, "{\"message\":\"Incidencia no permitida\"}"));
            Assert.Equal(HttpStatusCode.BadRequest, rechazo.HttpStatusCode);
            // The JSON message of a 400 lands in Error.message, and with no WWW-Authenticate
            // header there is no TokenError.
            Assert.Equal("Incidencia no permitida", rechazo.Error.message);
            Assert.Null(rechazo.TokenError);

            var caducado = await Assert.ThrowsAsync<WebApiClientException>(() =>
                Atender(() => _cliente.PerfilesClient.GetPerfil(7), 401, "{\"message\":\"No autorizado\"}",
                    "Bearer error=\"invalid_token\", token_error=1"));
            Assert.True(caducado.IsUnauthorized);
            Assert.Equal(eTokenError.Expired, caducado.TokenError);
            Assert.Equal("Sesión caducada", caducado.UnauthorizedError);
        }
    }
}
