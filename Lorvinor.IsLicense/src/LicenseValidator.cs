using Qdarc.QlmWizard;

namespace Lorvinor.IsLicense
{
    /// <summary>
    /// Holds the licence keys stored on this machine and asks the licensing library to validate
    /// them.
    /// </summary>
    public class LicenseValidator
    {
        #region private vars

        private readonly QlmLicense qlmLicense = new QlmLicense();

        #endregion private vars

        #region Properties

        /// <summary>
        /// Holds no usable key; empty, so it never equals the null that ActivationKey holds when
        /// no licence is stored.
        /// </summary>
        public string DefaultTrialKey
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Holds no usable key, like DefaultTrialKey.
        /// </summary>
        public string TrialKeyForTest
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// The stored activation key, or null when none is stored.
        /// </summary>
        public string ActivationKey { get; private set; }

        /// <summary>
        /// The stored computer key, or null when none is stored.
        /// </summary>
        public string ComputerKey { get; private set; }

        public bool IsEvaluation { get; private set; }

        public bool EvaluationExpired { get; private set; }

        public QlmLicense QlmLicense
        {
            get { return qlmLicense; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Reads the stored keys and has the licensing library validate them for this computer.
        /// Returns true only for a licence that the library accepts.
        /// </summary>
        public bool ValidateLicenseAtStartup(string computerName, ref bool endTimeExpired, ref string message)
        {
            string activationKey = null;
            string computerKey = null;
            qlmLicense.ReadKeys(ref activationKey, ref computerKey);
            ActivationKey = activationKey;
            ComputerKey = computerKey;
            IsEvaluation = false;
            EvaluationExpired = false;
            if (string.IsNullOrEmpty(activationKey))
            {
                message = "No licence is stored.";
                return false;
            }

            bool isEvaluation, evaluationExpired;
            bool valid = qlmLicense.ValidateLicense(activationKey, computerKey, computerName,
                                                    out isEvaluation, out evaluationExpired, out message);
            IsEvaluation = isEvaluation;
            EvaluationExpired = evaluationExpired;
            endTimeExpired = evaluationExpired;
            return valid;
        }

        #endregion Methods
    }
}
