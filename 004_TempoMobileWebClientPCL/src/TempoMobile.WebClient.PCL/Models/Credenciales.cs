/*
 * Carries a username and a password as two plain strings.
 */
namespace TempoMobile.WebClient.PCL.Models
{
    public class Credenciales
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
