using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace TempoMobile.Tests
{
    /// <summary>
    /// Starts the built Tempo server stand-in (stubs/TempoServer) on a free loopback port, with a copy of its data file
    /// in a temporary folder; stops it on dispose. A subclass passes a change of the data to the protected constructor.
    /// Tests read the server's state back through its normal API.
    /// </summary>
    public class TempoServerFixture : IDisposable
    {
        private readonly Process _servidor;
        private readonly StringBuilder _salida = new StringBuilder();
        private readonly HttpClient _http = new HttpClient();

        public string BaseUrl { get; }
        public string DataFolder { get; }
        /// <summary>The data file the server was started with.</summary>
        public JsonObject Datos { get; }

        public TempoServerFixture() : this(null)
        {
        }

        protected TempoServerFixture(Action<JsonObject> cambiarDatos)
        {
            var carpetaServidor = Path.GetDirectoryName(typeof(TempoServerFixture).Assembly.Location);
            var configuracion = new DirectoryInfo(carpetaServidor).Parent.Name;
            while (!File.Exists(Path.Combine(carpetaServidor, "TempoMobile.sln")))
            {
                carpetaServidor = Path.GetDirectoryName(carpetaServidor);
            }
            carpetaServidor = Path.Combine(carpetaServidor, "stubs", "TempoServer", "bin", configuracion, "net10.0");

            DataFolder = Path.Combine(Path.GetTempPath(), "tempo-server-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataFolder);
            // The change is applied to the copy only; the built data.json stays untouched, and
            // Datos holds the changed data.
            Datos = JsonNode.Parse(File.ReadAllText(Path.Combine(carpetaServidor, "data.json"))).AsObject();
            cambiarDatos?.Invoke(Datos);
            var rutaDatos = Path.Combine(DataFolder, "data.json");
            File.WriteAllText(rutaDatos, Datos.ToJsonString());

            // Port 0 lets the OS pick a free port. The listener is stopped so the server can bind
            // that port.
            var libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            BaseUrl = $"http://127.0.0.1:{((IPEndPoint)libre.LocalEndpoint).Port}";
            libre.Stop();

            var inicio = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = DataFolder };
            foreach (var argumento in new[] { Path.Combine(carpetaServidor, "TempoServer.dll"), "--urls", BaseUrl, "--data", rutaDatos })
            {
                inicio.ArgumentList.Add(argumento);
            }
            _servidor = Process.Start(inicio);
            // The output handlers run on other threads, so they lock the shared builder.
            _servidor.OutputDataReceived += (s, e) => { lock (_salida) _salida.AppendLine(e.Data); };
            _servidor.ErrorDataReceived += (s, e) => { lock (_salida) _salida.AppendLine(e.Data); };
            _servidor.BeginOutputReadLine();
            _servidor.BeginErrorReadLine();

            var limite = DateTime.UtcNow.AddSeconds(60);
            while (true)
            {
                try
                {
                    // .Result wraps connection failures in AggregateException, which is ignored
                    // while the server is not yet listening.
                    if (_http.GetAsync(BaseUrl + "/api/version").Result.IsSuccessStatusCode)
                    {
                        break;
                    }
                }
                catch (AggregateException)
                {
                }
                // Stops waiting once the server has exited or 60 seconds have passed, polling
                // every 200 ms.
                if (_servidor.HasExited || DateTime.UtcNow > limite)
                {
                    // The constructor throws, so no caller ever gets an instance to dispose; it
                    // cleans up here.
                    Dispose();
                    throw new InvalidOperationException("The Tempo server stand-in did not start: " + _salida);
                }
                Thread.Sleep(200);
            }
        }

        /// <summary>Sends a request to the server, with Basic authorization when a user is given and a JSON body when one is given.</summary>
        public Task<HttpResponseMessage> EnviarAsync(HttpMethod metodo, string ruta, string usuario = null, string password = null, object cuerpo = null)
        {
            // Paths work with or without a leading slash.
            var peticion = new HttpRequestMessage(metodo, BaseUrl + "/" + ruta.TrimStart('/'));
            if (usuario != null)
            {
                // With a null password the credentials are sent as "user:".
                peticion.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes($"{usuario}:{password}")));
            }
            if (cuerpo != null)
            {
                peticion.Content = new StringContent(JsonSerializer.Serialize(cuerpo), Encoding.UTF8, "application/json");
            }
            return _http.SendAsync(peticion);
        }

        /// <summary>Reads a JSON answer of the server's API (the server's state as the app sees it).</summary>
        public async Task<JsonNode> LeerAsync(string ruta, string usuario, string password)
        {
            var respuesta = await EnviarAsync(HttpMethod.Get, ruta, usuario, password);
            // Throws on any non-success status.
            respuesta.EnsureSuccessStatusCode();
            return JsonNode.Parse(await respuesta.Content.ReadAsStringAsync());
        }

        public void Dispose()
        {
            if (!_servidor.HasExited)
            {
                // Kill(true) also ends the child processes. Waiting for the exit comes before the
                // folder is deleted, while the server may still have files open.
                _servidor.Kill(true);
                _servidor.WaitForExit();
            }
            _http.Dispose();
            Directory.Delete(DataFolder, true);
        }
    }
}
