/*
 * Login credentials and the locally stored user record. Usuario is a SQLite entity keyed by
 * UsuarioId. It holds profile data, sync and login dates, the start page, and the OpenID tokens
 * with their timestamps. Copy returns a new Usuario with every property declared here copied
 * across.
 */
using FenveRix.Entities;
using SQLite;
using System;
using TempoMobile.Core.Models.OpenID;

namespace TempoMobile.Core.Models
{
	public class Credenciales
	{
		public string Username { get; set; }
		public string Password { get; set; }
	}

    public class Usuario : Entity
    {
        /// <summary>
        /// Length limits for user name, e-mail and status comment; no code in this class applies
        /// them.
        /// </summary>
        public const int USERNAME_MAX_LENGTH = 256;
        public const int EMAIL_MAX_LENGTH = 256;
        public const int COMENTARIO_ESTADO_MAX_LENGTH = 140;

        [PrimaryKey]
        public int UsuarioId { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string Idioma { get; set; }
        public string NombreCompleto { get; set; }
        public string Comentario { get; set; }
        public string Nombre { get; set; }

        /// <summary>
        /// Excluded from the SQLite table, so the image is kept only in memory.
        /// </summary>
        [ Ignore ]
        public byte[] Imagen { get; set; }
        public DateTime FechaUltimaSincronizacion { get; set; }
        public DateTime FechaUltimoLogin { get; set; }
        public Nullable<int> PaginaInicial { get; set; }

        /// <summary>
        /// The token columns are declared with a maximum length of 1500.
        /// </summary>
        [MaxLength(1500)]
        public string IdToken { get; set; }
        [MaxLength(1500)]
        public string AccessToken { get; set; }
        [MaxLength(1500)]
        public string RefreshToken { get; set; }
        public DateTime AuthenticationTime { get; set; }
        public DateTime AccessTokenExpiration { get; set; }
        public DateTime RefreshTokenExpirationLimited { get; set; }
        public bool CanChangePassword { get; set; }

        /// <summary>
        /// Imagen is copied by reference, so changing its bytes affects both the copy and the
        /// original.
        /// </summary>
        public Usuario Copy()
        {
            return new Usuario
            {
                UsuarioId = this.UsuarioId,
                Username = Username,
                Password = Password,
                Email = Email,
                Idioma = Idioma,
                NombreCompleto = NombreCompleto,
                Imagen = Imagen,
                FechaUltimaSincronizacion = FechaUltimaSincronizacion,
                FechaUltimoLogin = FechaUltimoLogin,
                PaginaInicial  = PaginaInicial,
                Comentario = Comentario,
                Nombre = Nombre,
                IdToken = IdToken,
                AccessToken = AccessToken,
                RefreshToken = RefreshToken,
                AuthenticationTime = AuthenticationTime,
                AccessTokenExpiration = AccessTokenExpiration,
                RefreshTokenExpirationLimited = RefreshTokenExpirationLimited,
                CanChangePassword = CanChangePassword
            };
        }
    }
}
