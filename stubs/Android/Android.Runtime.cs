// Stand-in for Xamarin.Android (Mono.Android): Android.Runtime, as the head and its Resource designer files use it.
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class ResourceIdManager
    {
        // Xamarin.Android fixes the ids of library resources here; the host has no resources to fix.
        public static void UpdateIdValues()
        {
        }
    }
}
