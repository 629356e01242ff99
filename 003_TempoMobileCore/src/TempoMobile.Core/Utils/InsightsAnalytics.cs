/*
 * Wraps App Center: Start and Stop switch the SDK on or off, and RegistrarUsuario sets the user id
 * that App Center attaches to what it reports afterwards, built from server and username.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AppCenter;

namespace TempoMobile.Core
{
    public static class InsightsAnalytics
    {
        public static void RegistrarUsuario(string webApiServer, string username)
        {
            if (string.IsNullOrEmpty(webApiServer))
            {
                throw new System.ArgumentException("El parametro webApiServer no puede ser nulo o vacio. Es necesario para identificar un usuario único por empresa.", "webApiServer");
            }

            if (string.IsNullOrEmpty(username))
            {
                throw new System.ArgumentException("El parametro username no puede ser nulo o vacio. Es necesario para identificar un usuario único por empresa.", "username");
            }

            // Joins both values with a hyphen, so server "srv" and user "user1" give "srv-user1",
            // and the same username on two servers yields two distinct ids.
            var uid = $"{webApiServer}-{username}";
            var attributes = new Dictionary<string, string>();
            attributes.Add("WepApiServer", webApiServer);
            attributes.Add("Username", username);

            AppCenter.SetUserId(uid);
        }

        public static async Task Start()
        {
            await AppCenter.SetEnabledAsync(true);
        }

        public static async Task Stop()
        {
            await AppCenter.SetEnabledAsync(false);
        }

    }
}
