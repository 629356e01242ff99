namespace TempoMobile.Shared
{
    // Resultado de la autenticación (AuthenticationEventArgs.Result); nadie lee aún sus valores.
    public enum eAuthenticationResult
    {
    }
}
