// Stand-in for Xamarin.Android (Mono.Android): Android.Views, as MainActivity uses it.
using System;

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags
    {
        HardwareAccelerated = 0x01000000
    }

    public class MotionEvent : Java.Lang.Object
    {
    }

    public class Window : Java.Lang.Object
    {
        private WindowManagerFlags _flags;

        public void AddFlags(WindowManagerFlags flags)
        {
            _flags |= flags;
        }
    }
}
