/*
 * Sets up the WPF application so that unhandled exceptions are logged as critical, whether they
 * are raised on the UI dispatcher or elsewhere in the AppDomain. It also offers static helpers
 * that package settings, version and session state into objects the web pages receive as JSON
 * through NativeAssets.
 */
using Dorneria.Desktop.App.Properties;
using Dorneria.Desktop.Core;
using Dorneria.Desktop.Core.Declarations;
using static Dorneria.Desktop.Core.RdpManagement;
using System;
using System.Deployment.Application;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

namespace Dorneria.Desktop.App
{
    public partial class DorneriaApp : Application
    {
        public DorneriaApp()
        {
            // The AppDomain handler covers exceptions from threads other than the dispatcher, such
            // as the bridge's worker threads, and only logs them.
            AppDomain.CurrentDomain.UnhandledException +=
                new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            DispatcherUnhandledException += DorneriaApp_DispatcherUnhandledException;
        }

        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var exception = (Exception)e.ExceptionObject;
            if (exception != null)
            {
                ErrorHandling.LogInformation(ErrorHandling.Severity.Critical, "AppDomain.UnhandledException", exception);
            }
        }

        void DorneriaApp_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            ErrorHandling.LogInformation(ErrorHandling.Severity.Critical, "App.DispatcherUnhandledException", e.Exception);
            // Marking the exception handled keeps the dispatcher running, so a failure in a UI
            // callback is logged and the window stays open.
            e.Handled = true;
        }

        #region Backbone bridge procedures
        public static bool IsThinClient => Settings.Default.IsThinClient;

        public static string skin => Settings.Default.skin;

        #endregion

        #region Endpoints
        public virtual string DeploymentLabel => "(Native)";

        internal static ApplicationSettings GetAppSettings()
        {
            var version = string.Empty;
            var deployment = ((DorneriaApp)Current).DeploymentLabel;
            if (ApplicationDeployment.IsNetworkDeployed)
            {
                version = ApplicationDeployment.CurrentDeployment.CurrentVersion.ToString();
            }
            else
            {
                version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }

            version = $"v{version} {deployment}";
            return new ApplicationSettings
            {
                valneVexUrl = Settings.Default.ValnevexUrl,
                version = version
            };
        }

        internal static SessionSettings GetProfile()
        {
            return new SessionSettings
            {
                isThinClient = IsThinClient,
                isLoggedIn = Session.IsLoggedIn,
                userName = Session?.Credentials?.userName,
                skin = skin
            };
        }
        #endregion
    }
}
