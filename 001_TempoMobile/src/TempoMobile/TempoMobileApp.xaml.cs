/*
 * Sets up the Xamarin.Forms application: services come from the bootstrapper's Autofac container,
 * pages come from the view factory, and App Center crash and analytics reporting starts when the
 * app starts. A static lifecycle handler re-initialises the web API client and recalculates
 * pending validations on each start event, once the menu view model exists and a server is
 * configured. After construction, callers choose the root page through InitPage, SetLoginPage or
 * SetMainPage.
 */
using System;
using Autofac;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using FenveRix;
using FenveRix.Bootstrapping;
using FenveRix.Factory;
using TempoMobile.Core.Services.Interfaces;
using static TempoMobile.Core.TMSettings;
using TempoMobile.Services;
using TempoMobile.Styles;
using TempoMobile.ViewModels;
using TempoMobile.WebClient.PCL;
using Xamarin.Forms;

namespace TempoMobile
{
    public partial class TempoMobileApp : Application
    {
        protected static readonly IWebApiClient WebApiClient;
        protected static readonly IValidationsService ValidationsService;
        protected static readonly IConfiguracionService ConfiguracionService;
        private IViewFactory _viewFactory = null;

        /// <summary>
        /// Runs once, before the type is first used, so Bootstrapper.Container must already be
        /// built; every instance then shares the three services.
        /// </summary>
        static TempoMobileApp()
        {
            WebApiClient = Bootstrapper.Container.Resolve<IWebApiClient>();
            ConfiguracionService = Bootstrapper.Container.Resolve<IConfiguracionService>();
            ValidationsService = Bootstrapper.Container.Resolve<IValidationsService>();

            Lifecycle.Instance.OnStart += (sender, e) =>
            {
                // The handler does nothing until the menu view model has been created and a server
                // address is set.
                if (MenuPageVM.MenuPageVMInstance != null)
                {
                    if (ConfiguracionService.Servidor != null)
                    {
                        // Falls back to a fixed message when the configured token-expiry text is
                        // null or empty.
                        var tokenError = string.IsNullOrEmpty(Textos.TOKEN_EXPIRED) ?
                            "El acceso a la aplicación ha caducado. Por favor, vuelve a loguinarse" :
                            Textos.TOKEN_EXPIRED;
                        WebApiClient.Init(ConfiguracionService.Servidor, Textos.ERROR_GENERAL, tokenError);
                        CalculatePendingValidations();
                    }
                }
            };
        }

        public TempoMobileApp()
        {
            InitializeComponent();

            // Hands the constructing thread's id to ThreadHelper; _viewFactory is set here, so the
            // Set*Page methods need an instance created through this constructor.
            ThreadHelper.Initialize(System.Environment.CurrentManagedThreadId);
            _viewFactory = Bootstrapper.Container.Resolve<IViewFactory>();
        }

        public void InitPage(Page page)
        {
            MainPage = page;
        }

        public void SetLoginPage()
        {
            Page pageToNavigate = _viewFactory.Resolve<LoginPageVM>();

            // The login page is wrapped in a NavigationPage so it gets a coloured bar, whereas
            // SetMainPage assigns the resolved root page directly.
            MainPage = new NavigationPage(pageToNavigate)
            {
                BarBackgroundColor = Colors.GetBarBackgroundColor(),
                BarTextColor = Color.White
            };
        }

        public void SetMainPage()
        {
            Page pageToNavigate = _viewFactory.Resolve<RootPageVM>();
            MainPage = pageToNavigate;
        }

        protected override void OnStart()
        {
            base.OnStart();
            InitializeAppCenter();
        }

        private static void AddCustomConvertersToWebClient()
        {
        }

        public static void CalculatePendingValidations()
        {
            // The returned task is not awaited, so callers carry on before the recalculation
            // finishes.
            ValidationsService.RecalculatePendingValidationsAsync();
        }

        private void InitializeAppCenter()
        {
            AppCenter.LogLevel = LogLevel.Info;
            // These handlers are assigned before AppCenter.Start so they already apply to reports
            // processed at start.
            Crashes.ShouldProcessErrorReport = ShouldProcess;
            Crashes.NotifyUserConfirmation(UserConfirmation.AlwaysSend);

            AppCenter.Start(GlobalConstants.GetKeyAppCenter(), typeof(Analytics), typeof(Crashes));

            // Each continuation reads Result after its task completes and only logs it.
            AppCenter.GetInstallIdAsync().ContinueWith(
                installId => AppCenterLog.Info(LogTag, "AppCenter.InstallId=" + installId.Result));

            Crashes.HasCrashedInLastSessionAsync().ContinueWith(
                hasCrashed => AppCenterLog.Info(LogTag, "Crashes.HasCrashedInLastSession=" + hasCrashed.Result));

            // The last-session report can be null when there was no crash, hence the
            // null-conditional on Exception.
            Crashes.GetLastSessionCrashReportAsync().ContinueWith(
            report => AppCenterLog.Info(LogTag, "Crashes.LastSessionCrashReport.Exception=" + report.Result?.Exception));
        }

        private bool ShouldProcess(ErrorReport report)
        {
            AppCenterLog.Info(LogTag, "Determining whether to process error report");
            return true;
        }

        private bool ConfirmationHandler()
        {
            // Shows the prompt on the main thread and returns true at once, without waiting for
            // the user's choice, which is only logged.
            ThreadHelper.RunOnMainThread(() =>
            {
                Application.Current.MainPage.DisplayActionSheet("Crash detected. Send anonymous crash report?", null, null, "Send", "Always Send", "Don't Send")
                    .ContinueWith(arg =>
                    {
                        var action = arg.Result;
                        switch (action)
                        {
                            case "Send":
                                break;
                            case "Always Send":
                                break;
                        }
                        AppCenterLog.Debug(LogTag, "User selected confirmation option: \"" + (string)action + "\"");
                    });
            });

            return true;
        }

        private const string LogTag = "TempoMobile";
    }
}
