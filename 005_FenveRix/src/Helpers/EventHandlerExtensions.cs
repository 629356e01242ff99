using System;

namespace FenveRix.Helpers
{
    public static class EventExtensions
    {
        /// <summary>
        /// Being an extension method, this can be called on a null event field without throwing.
        /// With no subscribers it does nothing.
        /// </summary>
        public static void Invoke<T>(this EventHandler<EventArgs<T>> handler, object sender, T value)
        {
            // Copy to a temporary variable to be thread-safe.
            EventHandler<EventArgs<T>> eventHandler = handler;
            if (eventHandler != null)
                handler(sender, new EventArgs<T>(value));
        }
        /// <summary>
        /// Returns true only when at least one handler was attached and called.
        /// </summary>
        public static bool TryInvoke<T>(this EventHandler<T> handler, object sender, T args) where T : EventArgs
        {
            // Copy to a temporary variable to be thread-safe.
            EventHandler<T> eventHandler = handler;
            if (eventHandler != null)
            {
                handler(sender, args);
                return true;
            }

            return false;
        }
    }
}
