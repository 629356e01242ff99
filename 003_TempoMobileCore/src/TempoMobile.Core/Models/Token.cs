/*
 * Holds OpenID tokens with their authentication and expiry times and the user name; Usuario
 * declares the same token fields for storage.
 */
using System;
using TempoMobile.Core.Models.OpenID;

namespace TempoMobile.Core.Models
{
	public class Token
	{
		public string IdToken { get; set; }
		public string AccessToken { get; set; }
		public string RefreshToken { get; set; }
		public DateTime AuthenticationTime { get; set; }
		public DateTime AccessTokenExpiration { get; set; }
		public DateTime RefreshTokenExpirationLimited { get; set; }
		public string UserName { get; set; }
	}
}
