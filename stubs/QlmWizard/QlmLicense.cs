// Stand-in for the licensing vendor's library (namespace Qdarc.QlmWizard). The licence server
// behind it cannot be had, so this stand-in always refuses: every validation fails, and so does
// the latest-version request.
using System;
using System.IO;

namespace Qdarc.QlmWizard
{
    /// <summary>
    /// Reads the keys stored on this machine and asks the licence server about them.
    /// </summary>
    public class QlmLicense
    {
        /// <summary>
        /// The file the keys are stored in: the activation key on its first line, the computer key
        /// on its second.
        /// </summary>
        public static string KeyFilePath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Qlm", "IS.keys"); }
        }

        /// <summary>
        /// Reads the stored keys; a missing file or an empty line gives null.
        /// </summary>
        public void ReadKeys(ref string activationKey, ref string computerKey)
        {
            string[] lines = File.Exists(KeyFilePath) ? File.ReadAllLines(KeyFilePath) : new string[0];
            activationKey = lines.Length > 0 && lines[0].Trim().Length > 0 ? lines[0].Trim() : null;
            computerKey = lines.Length > 1 && lines[1].Trim().Length > 0 ? lines[1].Trim() : null;
        }

        /// <summary>
        /// Asks the licence server to validate the keys for this computer. The server cannot be
        /// reached, so the licence is always refused.
        /// </summary>
        public bool ValidateLicense(string activationKey, string computerKey, string computerName,
                                    out bool isEvaluation, out bool evaluationExpired, out string message)
        {
            isEvaluation = false;
            evaluationExpired = false;
            message = "The licence server refused the licence.";
            return false;
        }

        /// <summary>
        /// Asks the licence server for the latest version of a product; always refused.
        /// </summary>
        public string GetLatestVersion(string productName, int productId, int majorVersion, int minorVersion,
                                       ref string downloadUrl, ref string notes, ref string version)
        {
            throw new InvalidOperationException("The licence server refused the version request.");
        }
    }
}
