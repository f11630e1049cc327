using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using log4net;

namespace XAMLIconStudio.ViewModel {
    /// <summary>
    /// ViewModel for the AboutWindow
    /// </summary>
    public class VmAboutWindow : VmBase {
        /// <summary>
        /// The <see cref="DialogTitle" /> property's name.
        /// </summary>
        public const string DialogTitlePropertyName = "DialogTitle";

        /// <summary>
        /// The <see cref="LicensedTo" /> property's name.
        /// </summary>
        public const string LicensedToPropertyName = "LicensedTo";

        private static readonly ILog log = LogManager.GetLogger(typeof(VmAboutWindow));

        /// <summary>
        /// The <see cref="LicenseKey" /> property's name.
        /// </summary>
        public const string LicenseKeyPropertyName = "LicenseKey";

        /// <summary>
        /// The <see cref="ReleaseButtonIsVisibility" /> property's name.
        /// </summary>
        public const string ReleaseButtonIsVisibilityPropertyName = "ReleaseButtonIsVisibility";

        /// <summary>
        /// The <see cref="VersionText" /> property's name.
        /// </summary>
        public const string VersionTextPropertyName = "VersionText";

        /// <summary>
        /// Starts as an empty string rather than null, unlike the other backing fields.
        /// </summary>
        string _dialogTitle = string.Empty;
        string _licensedTo;
        string _licenseKey;
        /// <summary>
        /// Left at the enum default, which is Visible, until a value is assigned.
        /// </summary>
        Visibility _releaseButtonIsVisibility;
        string _versionText;
        RelayCommand<object> _openSupportWebsiteCommand;

        /// <summary>
        /// Initializes a new instance of the VmAboutWindow class.
        /// </summary>
        public VmAboutWindow() {
            
        }

        /// <summary>
        /// Gets or sets the DialogTitle property.
        /// </summary>
        public string DialogTitle {
            get {
                return _dialogTitle;
            }

            set {
                // Assigning an equal value returns early, so no change notifications are raised.
                if(_dialogTitle == value) {
                    return;
                }

                // Changing is raised before the assignment and Changed after it, so Changing
                // listeners still read the old title.
                RaisePropertyChanging(DialogTitlePropertyName);
                _dialogTitle = value;
                RaisePropertyChanged(DialogTitlePropertyName);
            }
        }

        /// <summary>
        /// Gets or sets the LicensedTo property.
        /// </summary>
        public string LicensedTo {
            get {
                return _licensedTo;
            }

            set {
                // Strings compare by value here, so assigning an equal string raises nothing.
                if(_licensedTo == value) {
                    return;
                }

                // Same order as the other setters: Changing before the field is written, Changed
                // after.
                RaisePropertyChanging(LicensedToPropertyName);
                _licensedTo = value;
                RaisePropertyChanged(LicensedToPropertyName);
            }
        }

        /// <summary>
        /// Gets or sets the LicenseKey property.
        /// </summary>
        public string LicenseKey {
            get {
                return _licenseKey;
            }

            set {
                if(_licenseKey == value) {
                    return;
                }

                RaisePropertyChanging(LicenseKeyPropertyName);
                _licenseKey = value;
                RaisePropertyChanged(LicenseKeyPropertyName);
            }
        }

        /// <summary>
        /// Gets or sets the ReleaseButtonIsVisibility property.
        /// </summary>
        public Visibility ReleaseButtonIsVisibility {
            get {
                return _releaseButtonIsVisibility;
            }

            set {
                // Setting the current visibility again raises no notification.
                if(_releaseButtonIsVisibility == value) {
                    return;
                }

                RaisePropertyChanging(ReleaseButtonIsVisibilityPropertyName);
                _releaseButtonIsVisibility = value;
                RaisePropertyChanged(ReleaseButtonIsVisibilityPropertyName);
            }
        }

        /// <summary>
        /// Gets or sets the VersionText property.
        /// </summary>
        public string VersionText {
            get {
                return _versionText;
            }

            set {
                if(_versionText == value) {
                    return;
                }

                RaisePropertyChanging(VersionTextPropertyName);
                _versionText = value;
                RaisePropertyChanged(VersionTextPropertyName);
            }
        }

        /// <summary>
        /// The command is created on first read and the same instance is returned afterwards.
        /// </summary>
        public ICommand OpenSupportWebsiteCommand {
            get {
                if(_openSupportWebsiteCommand == null) {
                    // The command parameter is taken as the address to open and is handed to
                    // Process.Start, which opens it through the shell.
                    _openSupportWebsiteCommand = new RelayCommand<object>(p => {
                        System.Diagnostics.Process.Start(p as string);
                    });
                }
                return _openSupportWebsiteCommand;
            }
        }
    }
}
