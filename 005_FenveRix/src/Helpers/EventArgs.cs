/*
 * Carries one typed value as event data, set once at construction.
 */
using System;

namespace FenveRix.Helpers
{
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T value)
        {
            Value = value;
        }
        public T Value { get; private set; }
    }
}
