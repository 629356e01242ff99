// Stand-in for Xamarin.Android (Mono.Android): Android.OS.Bundle (the saved state an activity is created with).
namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }
}
