// Stand-in for Xamarin.Android (Mono.Android): Android.Net.Uri.
namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string _uriString;

        private Uri(string uriString)
        {
            _uriString = uriString;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString ?? throw new System.ArgumentNullException(nameof(uriString)));
        }

        public override string ToString()
        {
            return _uriString;
        }
    }
}
