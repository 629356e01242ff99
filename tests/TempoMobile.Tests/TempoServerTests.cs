using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace TempoMobile.Tests
{
    public class TempoServerTests : IClassFixture<TempoServerFixture>
    {
        private readonly TempoServerFixture _servidor;

        public TempoServerTests(TempoServerFixture servidor)
        {
            _servidor = servidor;
        }

        [Fact]
        public async Task Login_answers_the_data_file_user_and_later_calls_need_its_credentials()
        {
            var usuario = _servidor.Datos["personas"].AsArray().First(p => (int)p["tipoPersona"] == 0);
            string username = (string)usuario["username"], password = (string)usuario["password"];

            var login = await _servidor.EnviarAsync(HttpMethod.Post, "account/login", cuerpo: new { username, password });
            var rechazado = await _servidor.EnviarAsync(HttpMethod.Post, "account/login", cuerpo: new { username, password = password + "x" });
            var sinCredenciales = await _servidor.EnviarAsync(HttpMethod.Get, $"api/perfiles/{usuario["id"]}");
            var perfil = await _servidor.LeerAsync($"api/perfiles/{usuario["id"]}", username, password);

            Assert.Equal(HttpStatusCode.OK, login.StatusCode);
            Assert.Contains($"\"usuarioId\":{usuario["id"]}", await login.Content.ReadAsStringAsync());
            Assert.Equal(HttpStatusCode.Unauthorized, rechazado.StatusCode);
            Assert.Contains("\"message\"", await rechazado.Content.ReadAsStringAsync());
            Assert.Equal(HttpStatusCode.Unauthorized, sinCredenciales.StatusCode);
            Assert.Equal(username, (string)perfil["username"]);
        }
    }
}
