/*
 * Uses a LicenseValidator to decide whether the application runs as evaluation, expired, valid or
 * not valid, and asks a licensing web service whether a newer version exists. The constructor
 * creates the validator, copies its two trial keys and runs a first validation. CheckLicense may
 * open an activation dialog, validates again, then maps the validator's keys and flags to a
 * LicenseState, trying the cases in a fixed order. CheckForUpdates runs on a background task,
 * compares the assembly's file version with the service's latest version, and raises
 * NewVersionDetected on the dispatcher of the thread that called it.
 */
using System;
using System.Reflection;
using System.Windows;
using Qdarc.QlmWizard;
using System.Windows.Media.Animation;
using log4net;
using log4net.Appender;
using System.Windows.Threading;
using System.Threading.Tasks;
using System.Diagnostics;

namespace Lorvinor.IsLicense
{
    public class IsLicenseMain
    {
        #region private vars

        /// <summary>
        /// Both this field and expiresInDays are passed by ref to ValidateLicenseAtStartup, which
        /// may overwrite them on each validation.
        /// </summary>
        private bool endTimeExpired;
        private string expiresInDays = string.Empty;
        private LicenseValidator licenseValidator;

        protected const string QlmWebServiceUrl = "http://licensing.example:10080/Qlm/QlmService.asmx";
        /// <summary>
        /// The product id and major and minor version are sent to GetLatestVersion to select which
        /// releases the service reports.
        /// </summary>
        protected const int QlmProductId = 3;
        protected const int QlmMajorVersion = 1;
        protected const int QlmMinorVersion = 0;
        /// <summary>
        /// Both trial keys start empty and are filled from the validator in the constructor;
        /// CheckLicense compares ActivationKey against them to pick a state.
        /// </summary>
        private string defaultTrialKey = string.Empty;
        private string TrialKeyForTest = string.Empty;
        static readonly ILog log = LogManager.GetLogger(typeof(IsLicenseMain));

        #endregion private vars

        #region Methods

        public IsLicenseMain()
        {
            licenseValidator = new LicenseValidator();
            // ensure that even though initializer in license validator class is not called we
            // still get the trial keys
            defaultTrialKey = licenseValidator.DefaultTrialKey;
            TrialKeyForTest = licenseValidator.TrialKeyForTest;
            // CheckLicense reads the validator's ActivationKey and ComputerKey before it validates
            // again, so its first checks see the validator state left by this call.
            bool status = licenseValidator.ValidateLicenseAtStartup(Environment.MachineName,
                                                                    ref endTimeExpired,
                                                                    ref expiresInDays);
        }

        /// <summary>
        /// Checks the license state, asking the user for license details where needed.
        /// </summary>
        public LicenseState CheckLicense()
        {
            // Any exception thrown while checking is logged and turned into NotValid.
            try
            {
                // ask user for license details if valid trial license is available and user 
                // starts it the first time, in this case we don't want to create a computer key (but
                // a trial key only)
                if (licenseValidator.ActivationKey == TrialKeyForTest)
                {
                    // The activation dialog opens only for a trial key with no computer key; the
                    // later default-key test reads ActivationKey again, so a key entered here
                    // changes which branch applies next.
                    if (String.IsNullOrEmpty(licenseValidator.ComputerKey))
                    {
                        SetLicense();
                    }
                }
                // ask user for new license details if trial period is expired
                if (licenseValidator.ActivationKey == defaultTrialKey)
                {
                    if (String.IsNullOrEmpty(licenseValidator.ComputerKey))
                    {
                        SetLicense();
                    }
                }
                // Validating again after any dialog lets the checks below see the keys the user
                // entered; validLicense is consulted only by the last two checks.
                bool validLicense = licenseValidator.ValidateLicenseAtStartup(Environment.MachineName,
                                                                              ref endTimeExpired,
                                                                              ref expiresInDays);
                // check if license is a trial key for test and product will be evaluated for the first time
                if (licenseValidator.ActivationKey == TrialKeyForTest)
                {
                    // Keys are logged through MaskKey so only their last four characters appear.
                    log.InfoFormat("{0}  Key: {1}  Expires: {2}", System.Environment.MachineName, 
                              MaskKey(licenseValidator.ActivationKey), licenseValidator.EvaluationExpired);
                    // Because this test comes first, the test trial key yields Evaluation
                    // regardless of validLicense or expiry.
                    return LicenseState.Evaluation;
                }
                // check if program is running in trial mode and evaluation period is expired
                if (licenseValidator.IsEvaluation == true && licenseValidator.EvaluationExpired == true)
                {
                    log.InfoFormat("{0}  IsEvaluation: {1}  Expires: {2}", System.Environment.MachineName,
                                   licenseValidator.IsEvaluation, licenseValidator.EvaluationExpired);
                    // Any other key reports Expired once the validator marks the evaluation as run
                    // out.
                    return LicenseState.Expired;
                }
                // check license for expired trial key or empty computer key
                if (licenseValidator.ActivationKey == defaultTrialKey)
                {
                    if (String.IsNullOrEmpty(licenseValidator.ComputerKey))
                    { 
                        // run in Trial mode
                        if (licenseValidator.IsEvaluation == true && licenseValidator.EvaluationExpired == false)
                        {
                            log.InfoFormat("{0}  ActivationKey: {1}  ComputerKey: {2}  IsEvaluation: {3}  Expires: {4}", System.Environment.MachineName,
                                           MaskKey(licenseValidator.ActivationKey), MaskKey(licenseValidator.ComputerKey), licenseValidator.IsEvaluation,
                                           licenseValidator.EvaluationExpired);
                            return LicenseState.Evaluation;
                        }
                    }
                }
                // Together, the two validLicense blocks return Valid whenever validation succeeded
                // and a computer key is present, whether the key is the default trial key or not;
                // an empty computer key gives NotValid even when validLicense is true.
                if (validLicense == true)
                {
                    // check if license is valid and trial key is not set (license had to be activated first)
                    if (licenseValidator.ActivationKey != defaultTrialKey)
                    {
                        if (!String.IsNullOrEmpty(licenseValidator.ComputerKey))
                        {
                            log.InfoFormat("{0}  ValidLicense: {1}  ActivationKey: {2}  ComputerKey: {3}", System.Environment.MachineName,
                                           validLicense, MaskKey(licenseValidator.ActivationKey), MaskKey(licenseValidator.ComputerKey));
                            return LicenseState.Valid;
                        }
                    }
                }
                if (validLicense == true)
                {
                    // check if license is valid with trial key and a computer key is set
                    if (licenseValidator.ActivationKey == defaultTrialKey)
                    {
                        if (!String.IsNullOrEmpty(licenseValidator.ComputerKey))
                        {
                            log.InfoFormat("{0}  ValidLicense: {1}  ActivationKey: {2}  ComputerKey: {3}", System.Environment.MachineName,
                                           validLicense, MaskKey(licenseValidator.ActivationKey), MaskKey(licenseValidator.ComputerKey));
                            return LicenseState.Valid;
                        }
                    }
                }
                return LicenseState.NotValid;
            }
            catch (Exception ex)
            {
                // The caller sees only NotValid; the cause appears only in the log.
                log.Error(String.Empty, ex);
                return LicenseState.NotValid;
            }
        }

        /// <summary>
        /// Null or empty keys come back unchanged; keys of four characters or fewer become "****"
        /// so nothing of them shows; longer keys keep the last four, for example "ABCD-1234-WXYZ"
        /// becomes "****WXYZ".
        /// </summary>
        private static string MaskKey(string key)
        {
            if (String.IsNullOrEmpty(key))
            {
                return key;
            }
            if (key.Length <= 4)
            {
                return "****";
            }
            return "****" + key.Substring(key.Length - 4);
        }

        /// <summary>
        /// Set license using QlmWizard
        /// </summary>
        private void SetLicense()
        {
            try
            {
                var licenseActivation = new LicenseActivationFrm();
                // ShowDialog blocks until the form closes; the result is not inspected, and the
                // effect reaches CheckLicense only through its next validation.
                System.Windows.Forms.DialogResult result = licenseActivation.ShowDialog();
            }
            catch (Exception ex)
            {
                // Errors are swallowed so that CheckLicense goes on to validate even if the dialog
                // fails.
                log.Error(String.Empty, ex);
            }
        }

        #region AutoUpdate

        /// <summary>
        /// Carries the UpdateInfo of a found release to NewVersionDetected handlers.
        /// </summary>
        public class NewVersionDetectedEventArgs : EventArgs
        {
            private UpdateInfo _updateInfo;

            public NewVersionDetectedEventArgs(UpdateInfo updateInfo)
            {
                this.UpdateInfo = updateInfo;
            }

            public UpdateInfo UpdateInfo
            {
                get { return _updateInfo; }
                set { _updateInfo = value; }
            }

        }

        public delegate void NewVersionDetectedEventHandler(object sender, NewVersionDetectedEventArgs args);

        public event NewVersionDetectedEventHandler NewVersionDetected;

        private void OnNewVersionDetected(NewVersionDetectedEventArgs args)
        {
            // With no subscribers the notification is dropped.
            if (NewVersionDetected == null)
            {
                return;
            }

            NewVersionDetected(this, args);
        }

        public void CheckForUpdates()
        {
            // Captured before StartNew, because inside the task CurrentDispatcher would belong to
            // the worker thread rather than the caller's.
            var dispatcher = Dispatcher.CurrentDispatcher;

            // The task is neither stored nor awaited, so the method returns at once and every
            // failure is handled by the catch inside.
            Task updateTask = Task.Factory.StartNew(() =>
                {
                    try
                    {
                        Assembly executingAssembly = Assembly.GetExecutingAssembly();
                        FileVersionInfo current = FileVersionInfo.GetVersionInfo(executingAssembly.Location);

                        // Version.Parse throws if FileVersion is missing or malformed; the catch
                        // below logs it and no event is raised.
                        var currentVersion = Version.Parse(current.FileVersion);

                        UpdateInfo updateInfo = GetUpdateInfo(currentVersion);

                        if (!updateInfo.NewVersionFound)
                        {
                            return;
                        }

                        // Invoke runs the handlers synchronously on the captured dispatcher's
                        // thread while the worker waits.
                        dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                OnNewVersionDetected(new NewVersionDetectedEventArgs(updateInfo));
                            }));
                    }
                    catch (Exception ex)
                    {
                        log.Error(String.Empty, ex);
                    }
                });
        }

        private UpdateInfo GetUpdateInfo(Version ver)
        {
            if (ver == null)
            {
                // CheckForUpdates passes the result of Version.Parse, which is never null.
                throw new ArgumentNullException("version not found");
            }

            string updateUrl = String.Empty;
            string updateNotes = String.Empty;
            string qlmVersion = String.Empty;

            // The latest version comes back as the return value; the download URL and notes come
            // back through the ref parameters.
            string response = this.licenseValidator.QlmLicense.GetLatestVersion("IS", QlmProductId, QlmMajorVersion, QlmMinorVersion, ref updateUrl, ref updateNotes, ref qlmVersion);

            // A response that is not a version string throws here and ends in CheckForUpdates'
            // catch.
            var latestVersion = new Version(response);
            var updateInfo = new UpdateInfo();

            // Versions compare component by component, so 1.2.10 is newer than 1.2.9; a missing
            // component counts as lower, so 1.2.0 is newer than 1.2.
            if (latestVersion > ver)
            {
                updateInfo.Response = latestVersion.ToString();
                updateInfo.DownloadUrl = updateUrl;
                updateInfo.CurrentVersion = ver.ToString();
                updateInfo.NewVersionFound = true;

                if(!String.IsNullOrEmpty(updateNotes))
                {
                    // Each language takes the text after its first marker up to the next other
                    // marker; for "DE:Hallo EN:Hello ZH:Ni" DeNotes is "Hallo ", EnNotes "Hello "
                    // and ZhNotes "Ni", and a missing marker gives an empty string.
                    string[] deArr = updateNotes.Split(new String[] { "DE:" }, StringSplitOptions.None);
                    string[] enArr = updateNotes.Split(new String[] { "EN:" }, StringSplitOptions.None);
                    string[] zhArr = updateNotes.Split(new String[] { "ZH:" }, StringSplitOptions.None);

                    updateInfo.DeNotes = deArr.Length > 1 ? deArr[1].Split(new String[] { "EN:", "ZH:" }, StringSplitOptions.None)[0] : String.Empty;
                    updateInfo.EnNotes = enArr.Length > 1 ? enArr[1].Split(new String[] { "DE:", "ZH:" }, StringSplitOptions.None)[0] : String.Empty;
                    updateInfo.ZhNotes = zhArr.Length > 1 ? zhArr[1].Split(new String[] { "DE:", "EN:" }, StringSplitOptions.None)[0] : String.Empty;
                }
            }
            else
            {
                // NewVersionFound is not set in this branch, and CheckForUpdates raises the event
                // only when it is true.
                updateInfo.Response = "Version " + ver.ToString() + " is up-to-date";
            }

            return updateInfo;
        }

        #endregion

        #endregion Methods

    }

}
