// Stand-in for Xamarin.Forms.Platform.Android: FormsAppCompatActivity, the activity that hosts the Forms app.
// LoadApplication makes the app the activity's (and current); the app starts (OnStart) when the activity starts.
using System;
using Xamarin.Forms;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::AndroidX.AppCompat.App.AppCompatActivity
    {
        private Application _application;
        private bool _started;

        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            // Unlike Forms, no platform renderers are set up; the app only becomes current.
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Application.Current = application;
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (_application != null && !_started)
            {
                _started = true;
                _application.SendStart();
            }
        }
    }
}
