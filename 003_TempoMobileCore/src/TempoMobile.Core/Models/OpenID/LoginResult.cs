/*
 * Outcome of an OpenID login: the issued tokens, the access-token expiry, an optional
 * authentication time and the user name, plus whether the password may be changed; error state
 * comes from Result.
 */
using System;

namespace TempoMobile.Core.Models.OpenID
{
	public class LoginResult : Result
	{
		public virtual string AccessToken { get; set; }
		public virtual string IdentityToken { get; set; }
		public virtual string RefreshToken { get; set; }
		public virtual DateTimeOffset AccessTokenExpiration { get; set; }
		public virtual DateTimeOffset? AuthenticationTime { get; set; }
		public virtual string Username { get; set; }
		public bool CanChangePassword { get; set; }
	}
}
