// Core (003): settings filled from the server, server-URL checks, the stored password's encryption, a SQLite repository.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TempoMobile.Core;
using TempoMobile.Core.Enumerations;
using TempoMobile.Core.Helpers;
using TempoMobile.Core.Models;
using TempoMobile.Repositories.Services;
using SQLite;
using Xamarin.Essentials;
using Xunit;
using static TempoMobile.Core.TMSettings;

namespace TempoMobile.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// Runs once before the class is first used. It points TEMPO_DATA_DIR at a new temp folder
        /// only when the variable is unset, so an externally chosen folder is kept.
        /// </summary>
        static CoreTests()
        {
            if (Environment.GetEnvironmentVariable("TEMPO_DATA_DIR") == null)
            {
                Environment.SetEnvironmentVariable("TEMPO_DATA_DIR", Path.Combine(Path.GetTempPath(), "tempo-core-tests-" + Guid.NewGuid().ToString("N")));
            }
        }

        /// <summary>
        /// Builds a server configuration row from the enum id cast to int and a string value.
        /// </summary>
        static Configuracion Conf(eParametroConfiguracion id, string valor) => new Configuracion { Id = (int)id, Valor = valor };

        [Fact]
        public void LoginConfigurationFromServer_SwitchesBetweenFormsAndOpenId()
        {
            // Sets the API version explicitly, so the dump does not depend on what earlier tests
            // left in the static VersionSettings.
            VersionSettings.ApiAssemblyVersion = "9.1.0";
            // An empty list still yields a login mode: Forms.
            SettingsHelpers.VolcadoDeConfiguracionDeLoginASettings(new List<Configuracion>());
            Assert.Equal((int)ModoAutenticacion.Forms, ConfiguracionSettings.TIPO_INICIO_SESION);

            var openId = new List<Configuracion>
            {
                Conf(eParametroConfiguracion.TipoInicioSession, "9"),
                Conf(eParametroConfiguracion.OpenIDIssuerEndpointUrl, "http://127.0.0.1:5001"),
                Conf(eParametroConfiguracion.OpenIDClientId, "tempo-mobile"),
                Conf(eParametroConfiguracion.OpenIDClaimsUsername, "preferred_username"),
                Conf(eParametroConfiguracion.OpenIDLoadProfile, "False"),
                Conf(eParametroConfiguracion.UsernameMinSize, "5"),
            };
            // The return value signals a change. The first dump of this list returns true, and the
            // identical repeat at the end returns false.
            Assert.True(SettingsHelpers.VolcadoDeConfiguracionDeLoginASettings(openId));
            Assert.Equal((int)ModoAutenticacion.OpenID, ConfiguracionSettings.TIPO_INICIO_SESION);
            Assert.Equal("http://127.0.0.1:5001", ConfiguracionSettings.OPENID_ISSUER_ENDPOINT_URL);
            Assert.Equal("tempo-mobile", ConfiguracionSettings.OPENID_CLIENT_ID);
            // Scope and redirect URL are not in the list, so these are the values the OpenID mode
            // supplies. The trailing space is part of the expected scope.
            Assert.Equal("openid offline_access ", ConfiguracionSettings.OPENID_SCOPE);
            Assert.Equal("com.obtavan.tempomobile://callback", ConfiguracionSettings.OPENID_REDIRECT_URL);
            Assert.False(ConfiguracionSettings.OPENID_LOAD_PROFILE);
            // The server sent 5, yet under OpenID the expected minimum user name length is 1.
            Assert.Equal(1, ConfiguracionSettings.USERNAME_MIN_SIZE);
            Assert.False(SettingsHelpers.VolcadoDeConfiguracionDeLoginASettings(openId));

            var forms = new List<Configuracion>
            {
                Conf(eParametroConfiguracion.TipoInicioSession, "0"),
                Conf(eParametroConfiguracion.UsernameMinSize, "4"),
                Conf(eParametroConfiguracion.PasswordMinSize, "6"),
            };
            Assert.True(SettingsHelpers.VolcadoDeConfiguracionDeLoginASettings(forms));
            Assert.Equal(4, ConfiguracionSettings.USERNAME_MIN_SIZE);
            Assert.Equal(6, ConfiguracionSettings.PASSWORD_MIN_SIZE);
            // Switching back to Forms clears the issuer URL left by the OpenID dump.
            Assert.Equal(string.Empty, ConfiguracionSettings.OPENID_ISSUER_ENDPOINT_URL);
        }

        [Fact]
        public void PermissionsFromServer_OnlyGrantedOnesAreSet()
        {
            // Set beforehand so the test can show that a permission missing from the list ends up
            // false.
            PermisosSettings.AGENDA = true;
            // The row with an unknown id is expected to be skipped without an error, and a row
            // with Valor 0 leaves its permission off.
            SettingsHelpers.VolcadoDePermisosASettings(new List<Permiso>
            {
                new Permiso { Id = (int)ePermisos.Equipo, Valor = 1 },
                new Permiso { Id = (int)ePermisos.Bloc, Valor = 0 },
                new Permiso { Id = 999999, Valor = 1 },
            });

            Assert.True(PermisosSettings.EQUIPO);
            Assert.False(PermisosSettings.BLOC);
            Assert.False(PermisosSettings.AGENDA);
            // Expected to stay true even though the list does not mention it.
            Assert.True(PermisosSettings.MARCAJE_GEOLOCALIZACION);
            // GetPermisoValue is true only when every name passes: EQUIPO with NO_REQUERIDO
            // passes, EQUIPO with BLOC fails because BLOC is off.
            Assert.True(PermisosSettings.GetPermisoValue(new[] { "EQUIPO", "NO_REQUERIDO" }));
            Assert.False(PermisosSettings.GetPermisoValue(new[] { "EQUIPO", "BLOC" }));
        }

        [Fact]
        public void ServerUrlChecks()
        {
            // Only http and https pass, in either letter case, and a URL without a scheme fails.
            Assert.True(ValidatorsHelpers.IsValidURL("http://127.0.0.1:5000"));
            Assert.True(ValidatorsHelpers.IsValidURL("HTTPS://tempo.example/api"));
            Assert.False(ValidatorsHelpers.IsValidURL("ftp://tempo.example"));
            Assert.False(ValidatorsHelpers.IsValidURL("127.0.0.1:5000"));
            // The forms segment is matched case-insensitively.
            Assert.True(ValidatorsHelpers.IsUrlForms("https://Tempo.example/Forms/"));
            Assert.False(ValidatorsHelpers.IsUrlForms("https://tempo.example/"));
            // Stripping the forms segment also lowercases the URL, as in Tempo.example becoming
            // tempo.example. Without that segment, the URL comes back with its case unchanged.
            Assert.Equal("https://tempo.example/", ValidatorsHelpers.UrlHaveForms("https://Tempo.example/Forms"));
            Assert.Equal("https://tempo.example/", ValidatorsHelpers.UrlHaveForms("https://tempo.example/forms/"));
            Assert.Equal("https://Tempo.example/", ValidatorsHelpers.UrlHaveForms("https://Tempo.example/"));
        }

        [Fact]
        public void StoredPassword_EncryptionRoundTrip()
        {
            // The ciphertext must differ from the plain text and decrypt back to it, accented
            // character included. A null input encrypts to null.
            var cifrada = CryptoHelper.Encrypt("contraseña 123");
            Assert.NotEqual("contraseña 123", cifrada);
            Assert.Equal("contraseña 123", CryptoHelper.Decrypt(cifrada));
            Assert.Null(CryptoHelper.Encrypt(null));
        }

        [Fact]
        public async Task PermisosRepository_KeepsRowsPerUser()
        {
            // Creates the Permiso table in the app database file before the repository queries it.
            using (var db = new SQLiteConnection(Path.Combine(FileSystem.AppDataDirectory, TMConstants.DATABASE_NAME)))
            {
                db.CreateTable<Permiso>();
            }
            var repositorio = new PermisosRepository();
            // Clears both users first, so the counts do not depend on rows left behind by earlier
            // runs.
            await repositorio.DeleteByUserAsync(7);
            await repositorio.DeleteByUserAsync(8);
            await repositorio.BulkInsertAsync(new[]
            {
                new Permiso { UsuarioId = 7, Id = (int)ePermisos.Agenda, Valor = 1 },
                new Permiso { UsuarioId = 7, Id = (int)ePermisos.Equipo, Valor = 0 },
                new Permiso { UsuarioId = 8, Id = (int)ePermisos.Agenda, Valor = 1 },
            });

            Assert.Equal(2, (await repositorio.GetAllByUserAsync(7)).Count);
            Assert.Single(repositorio.GetAllByUser(8));

            // Deleting user 7 must leave user 8's row untouched.
            await repositorio.DeleteByUserAsync(7);
            Assert.Empty(await repositorio.GetAllByUserAsync(7));
            Assert.Equal((int)ePermisos.Agenda, (await repositorio.GetAllByUserAsync(8)).Single().Id);
        }
    }
}
