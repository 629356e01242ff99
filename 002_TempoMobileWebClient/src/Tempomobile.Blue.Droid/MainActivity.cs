/*
 * Hosts the Android side of the Xamarin.Forms app: one activity initialises the UI libraries and
 * dependency container, then loads the shared application and relays each activity lifecycle event
 * and touch to a shared Lifecycle object. An Autofac module supplies the Android services,
 * choosing an in-app browser from the configured API assembly version. The registered HTTP client
 * builds authorization headers from either user settings or a token store, depending on a
 * login-type setting. Results from other activities are forwarded by URL to OidcCallbackActivity.
 */
using System;
using System.Linq;
using System.Net;

using Android.App;

using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AndroidX.AppCompat;
using Autofac;
using FenveRix.Bootstrapping;
using Android;
using Android.Content;
using Application = Android.App.Application;
using AndroidX.Browser.CustomTabs;
using IdentityModel.OidcClient.Browser;
using System.Net.Security;
using TempoMobile.Core;
using TempoMobile.Core.Helpers;
using TempoMobile.Core.WebApiHelpers;
using Xamarin.Essentials;
using TempoMobile.Droid.Browser;
using Plugin.CurrentActivity;

namespace TempoMobile.Droid
{
    /// <summary>
    /// SingleTask launch mode means a new launch reuses the running instance, so intents arrive
    /// through OnNewIntent rather than a fresh OnCreate.
    /// </summary>
    [Activity(Label = "Tempo Mobile",
        MainLauncher = false,
        Theme = "@style/SMThemeDroid",
        LaunchMode = LaunchMode.SingleTask,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            // The handler accepts a server certificate only when the platform reported no SSL
            // policy errors; since it is added with +=, every OnCreate call attaches one more
            // handler.
            ServicePointManager.ServerCertificateValidationCallback +=
                (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;

            base.OnCreate(bundle);

            // Forms, Essentials and Maps are initialised after base.OnCreate and before
            // LoadApplication, because the pages created while loading depend on them.
            Xamarin.Forms.Forms.Init(this, bundle);
            Xamarin.Essentials.Platform.Init(this, bundle);
            Xamarin.FormsMaps.Init(this, bundle);

            TempoMobile.Core.InsightsAnalytics.Stop();
            Window.AddFlags(WindowManagerFlags.HardwareAccelerated);
            ImageCircle.Forms.Plugin.Droid.ImageCircleRenderer.Init();
            Acr.UserDialogs.UserDialogs.Init(this);
            CrossCurrentActivity.Current.Init(this, bundle);
            FFImageLoading.Forms.Platform.CachedImageRenderer.Init(true);

            // Register modules
            Bootstrapper.ContainerBuilder.RegisterModule<TempoMobileModule>();
            Bootstrapper.ContainerBuilder.RegisterModule<TempoMobileCoreModule>();
            Bootstrapper.ContainerBuilder.RegisterModule<FenveRix.FenveRixModule>();
            Bootstrapper.ContainerBuilder.RegisterModule<FenveRix.Droid.FenveRixModuleDroid>();
            Bootstrapper.ContainerBuilder.RegisterModule<TempoMobileDroidModule>();
            // The modules above are added to the shared builder before the application object is
            // handed to Forms.
            LoadApplication(AppInitializer.Instance.Application);


            // Raised last, so Lifecycle subscribers see OnCreate only after the Forms application
            // is loaded.
            InitializeLifecicle();
        }

        protected override void OnNewIntent(Intent intent)
        {
            // Replacing Intent lets later code that reads this.Intent see the newest launch data
            // of the reused single-task instance.
            this.Intent = intent;
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // On Android 13 or later, any storage read/write entries in the request are rewritten
            // to Granted before the results reach Essentials and the base class.
            if (DeviceInfo.Version.Major >= 13)
            {
                if (permissions.Where(p => p.Equals("android.permission.WRITE_EXTERNAL_STORAGE")).Any() || permissions.Where(p => p.Equals("android.permission.READ_EXTERNAL_STORAGE")).Any())
                {
                    int write = Array.IndexOf(permissions, "android.permission.WRITE_EXTERNAL_STORAGE");
                    int read = Array.IndexOf(permissions, "android.permission.READ_EXTERNAL_STORAGE");
                    // IndexOf returns -1 when the permission is absent, so only entries actually
                    // present are overwritten.
                    if (write != -1 && write < permissions.Length)
                    {
                        grantResults[write] = Android.Content.PM.Permission.Granted;
                    }

                    if (read != -1 && read < permissions.Length)
                    {
                        grantResults[read] = Android.Content.PM.Permission.Granted;
                    }
                }
            }

            // Essentials gets the results first so its pending permission requests complete with
            // the adjusted values.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

        }

        #region Ciclo de vida

        void InitializeLifecicle()
        {
            Lifecycle.Instance.RaiseOnCreate();
        }

        protected override void OnStart()
        {
            // Each lifecycle override runs the base implementation before notifying Lifecycle, so
            // subscribers observe the activity already in the new state.
            base.OnStart();
            Lifecycle.Instance.RaiseOnStart();
        }

        protected override void OnResume()
        {
            base.OnResume();
            Lifecycle.Instance.RaiseOnResume();
        }

        protected override void OnPause()
        {
            base.OnPause();
            Lifecycle.Instance.RaiseOnPause();
        }

        protected override void OnStop()
        {
            base.OnStop();
            Lifecycle.Instance.RaiseOnStop();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Lifecycle.Instance.RaiseOnDestroy();
        }

        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            // Every touch is reported before normal dispatch, without changing whether the event
            // is consumed.
            Lifecycle.Instance.RaiseOnTouchEvent();
            return base.DispatchTouchEvent(ev);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            try
            {
                // A missing intent or a cancelled result ends here without starting the callback
                // activity.
                if (data == null || resultCode == Result.Canceled)
                    return;

                bool hasResult = data.HasExtra("Result") && data.HasExtra("Url");

                int result = hasResult ? data.GetIntExtra("Result", 2) : 2;

                Intent intent = new Intent(this, typeof(OidcCallbackActivity));

                try
                {
                    // The returned Url extra becomes the callback intent's data; if parsing
                    // throws, the error is ignored and OidcCallbackActivity starts with no data.
                    intent.SetData(Android.Net.Uri.Parse(data.GetStringExtra("Url")));
                }
                catch (Exception)
                {

                }

                // Any exception in the whole handler is swallowed, so a failed hand-off leaves the
                // user on the current screen.
                StartActivity(intent);
            }
            catch (Exception)
            {
            }
        }


        #endregion

    }

    public class TempoMobileDroidModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<AppVersionService>().As<TempoMobile.Core.IAppVersionService>();
            // One WebApiClient is shared by all resolvers, so its token store is fixed at first
            // resolution.
            builder.RegisterType<WebApiClient>().As<TempoMobile.WebClient.PCL.IWebApiClient>().SingleInstance();

            builder.RegisterType<TempoMobile.Shared.OpenIDService>().As<TempoMobile.Core.Services.Interfaces.IOpendIDService>();
            builder.RegisterType<Authentication.LegacyBrowser.SMWebview>().Named<IBrowser>("OldSMWebView");
            builder.RegisterType<ChromeCustomTabsBrowser>().Named<IBrowser>("ChromeCustomTabsBrowser");
            // The unnamed IBrowser registration is a delegate, so the choice between the two named
            // browsers is made again on every resolve.
            builder.Register(ctx => CheckBrowserVersion()).As<IBrowser>();
        }

        private IBrowser CheckBrowserVersion()
        {
            // new Version throws if the setting is not a valid version string. Example: "9.0.0" or
            // "10.1" picks ChromeCustomTabsBrowser, "8.5.2" picks OldSMWebView.
            var apiVersion = new Version(VersionSettings.ApiAssemblyVersion);

            if (apiVersion >= new Version(9, 0, 0))
            {
                // Resolution goes through the static built container rather than the resolving
                // context.
                return FenveRix.Bootstrapping.Bootstrapper.Container.ResolveNamed<IBrowser>("ChromeCustomTabsBrowser");
            }
            else
            {
                return FenveRix.Bootstrapping.Bootstrapper.Container.ResolveNamed<IBrowser>("OldSMWebView");
            }
        }
    }

    public class WebApiClient : WebClient.WebApiClient, WebClient.PCL.IWebApiClient
    {
        ITokenStore tokenStore;

        public WebApiClient(ITokenStore tokenStore) : base()
        {
            this.tokenStore = tokenStore;
        }

        public override bool UsuarioConectado => TMSettings.UsuarioSettings.CONECTADO;
        /// <summary>
        /// When the login-type setting is 9 the access token comes from the token store regardless
        /// of UsuarioConectado; otherwise the stored user header is returned only while the user is
        /// connected, else null.
        /// </summary>
        public override string AuthHeader
        {
            get
            {
                string headerAuth = null;
                if (TMSettings.ConfiguracionSettings.TIPO_INICIO_SESION != 9)
                {
                    headerAuth = UsuarioConectado ? TMSettings.UsuarioSettings.ObtenerAuthHeader() : null;
                }
                else
                {
                    headerAuth = tokenStore.GetAccessToken();
                }
                return headerAuth;
            }
        }
        /// <summary>
        /// Same selection as AuthHeader, except that login type 9 returns the store's ID token
        /// instead of the access token.
        /// </summary>
        public override string IdTokenHeader
        {
            get
            {
                string headerAuth = null;
                if (TMSettings.ConfiguracionSettings.TIPO_INICIO_SESION != 9)
                {
                    headerAuth = UsuarioConectado ? TMSettings.UsuarioSettings.ObtenerAuthHeader() : null;
                }
                else
                {
                    headerAuth = tokenStore.GetToken();
                }
                return headerAuth;
            }
        }

        public override string GetTokensInfo()
        {
            // ID-token info and access-token info joined by a single space, in that order.
            return tokenStore.GetIdTokenInfo() + " " + tokenStore.GetAccessTokenInfo();
        }
    }

    
}
