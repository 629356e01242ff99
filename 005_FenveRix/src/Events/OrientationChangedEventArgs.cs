/*
 * Event data carrying the new orientation, set once in the constructor and read-only from outside.
 */
using System;
using FenveRix.Enumerations;

namespace FenveRix.Events
{
    public class OrientationChangedEventArgs : EventArgs
    {
        public Orientation NewOrientation { get; private set; }

        public OrientationChangedEventArgs(Orientation newOrientation)
        {
            NewOrientation = newOrientation;
        }
    }
}
