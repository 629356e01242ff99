// Stand-in for Xamarin.Android (Mono.Android): Java.Lang.Object, the base of the Android types.
namespace Java.Lang
{
    public class Object
    {
    }
}
