using System.Globalization;
using System.Threading;
using System.Windows;

namespace XAMLIconStudio {
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application {
        protected override void OnStartup(StartupEventArgs e) {
            // Registered before base.OnStartup so the ReaderSvg license is set before Startup
            // handlers run.
            Ab2d.Licensing.ReaderSvg.LicenseHelper.SetLicense("Ab2d.ReaderSvg.LicenseName", "<LICENSE-ID>",
                "<LICENSE-KEY>");

            base.OnStartup(e);
        }
        
        private readonly string[] languageCodes = { "en-US", "bg-BG", "zh-CN"};
        private void SetCultureInfo() {
            var selectLanguageCode = 2;
            // Index 2 selects "zh-CN"; an index past the end falls back to "en-US".
            var languageCode = selectLanguageCode >= languageCodes.Length ? languageCodes[0] : languageCodes[selectLanguageCode];
            Thread.CurrentThread.CurrentCulture = new CultureInfo(languageCode);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(languageCode);
        }
    }
}
