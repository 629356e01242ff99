namespace TempoMobile.Core.NotificationCenter
{
    /// <summary>
    /// El usuario está intentando acceder a una parte de la aplicación que no tiene permisos, se debería hacer logout
    /// </summary>
    public class Unauthorized
    {
        public delegate void UnauthorizedHandler(object sender, string message);
        public static event UnauthorizedHandler OnUnauthorized;

        public static void RaiseUnauthorizedEvent(string message)
        {
            // Raised with a null sender. Nothing happens when no handler is subscribed.
            OnUnauthorized?.Invoke(null, message);
        }
    }
}
