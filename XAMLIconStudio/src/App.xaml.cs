/*
 * Sets up the program at start: OnStartup registers the SVG reader licence, and App_OnStartup
 * checks the program licence, ends with a message when it is invalid or expired, reports new
 * versions and opens the main window bound to a new VmMain.
 */
using System.Globalization;
using System.Threading;
using System.Windows;
using Lorvinor.IsLicense;
using XAMLIconStudio.ViewModel;

namespace XAMLIconStudio {
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application {
        protected override void OnStartup(StartupEventArgs e) {
            Ab2d.Licensing.ReaderSvg.LicenseHelper.SetLicense("Ab2d.ReaderSvg.LicenseName", "<LICENSE-ID>",
                "<LICENSE-KEY>");

            // The licence is set before the base call, which raises the Startup event, so any
            // Startup handler already runs with it in place.
            base.OnStartup(e);
        }
        
        /// <summary>
        /// Checks the licence, looks for updates, then shows the main window. Without a valid or
        /// evaluation licence the program says so and ends.
        /// </summary>
        private void App_OnStartup(object sender, StartupEventArgs e) {
            var license = new IsLicenseMain();
            var state = license.CheckLicense();
            if(state == LicenseState.NotValid || state == LicenseState.Expired) {
                MessageBox.Show(state == LicenseState.Expired ? "The evaluation period has expired." : "No valid licence was found.",
                    "XAMLIconStudio", MessageBoxButton.OK, MessageBoxImage.Stop);
                Shutdown();
                return;
            }
            // Subscribed before CheckForUpdates is called so the handler is in place while the
            // check runs.
            license.NewVersionDetected += (s, args) => {
                var info = args.UpdateInfo;
                var language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                // Notes follow the UI language: "de" picks DeNotes, "zh" picks ZhNotes, and any
                // other language, such as "fr", falls back to EnNotes.
                var notes = language == "de" ? info.DeNotes : language == "zh" ? info.ZhNotes : info.EnNotes;
                MessageBox.Show(string.Format("Version {0} is available at {1}\n\n{2}", info.Response, info.DownloadUrl, notes), "XAMLIconStudio");
            };
            license.CheckForUpdates();

            MainWindow = new View.MainWindow { DataContext = new VmMain() };
            MainWindow.Show();
        }

        private readonly string[] languageCodes = { "en-US", "bg-BG", "zh-CN"};
        private void SetCultureInfo() {
            var selectLanguageCode = 2;
            // An index past the end falls back to "en-US"; with index 2 the three-entry array
            // gives "zh-CN".
            var languageCode = selectLanguageCode >= languageCodes.Length ? languageCodes[0] : languageCodes[selectLanguageCode];
            Thread.CurrentThread.CurrentCulture = new CultureInfo(languageCode);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(languageCode);
        }
    }
}
