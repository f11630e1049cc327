using System;
using System.IO;
using System.Threading;
using Lorvinor.IsLicense;
using Qdarc.QlmWizard;
using Xunit;

namespace XAMLIconStudio.Tests
{
    public class LicenseTests
    {
        [Fact]
        public void CheckLicense_NoStoredLicense_IsNotValid()
        {
            WithStoredKeys(null, () => Assert.Equal(LicenseState.NotValid, new IsLicenseMain().CheckLicense()));
        }

        [Fact]
        public void CheckLicense_StoredKeysRefusedByTheServer_IsNotValid()
        {
            WithStoredKeys("ABCD-EFGH-IJKL\nCOMPUTER-1234", () => Assert.Equal(LicenseState.NotValid, new IsLicenseMain().CheckLicense()));
        }

        [Fact]
        public void CheckForUpdates_RefusedVersionRequest_RaisesNothing()
        {
            var license = new IsLicenseMain();
            bool raised = false;
            license.NewVersionDetected += (s, e) => raised = true;

            license.CheckForUpdates();
            Thread.Sleep(500);

            Assert.False(raised);
        }

        /// <summary>
        /// Runs the action with the given key file content (none for null), then puts back what
        /// was there.
        /// </summary>
        private static void WithStoredKeys(string keys, Action action)
        {
            string path = QlmLicense.KeyFilePath;
            string saved = File.Exists(path) ? File.ReadAllText(path) : null;
            try
            {
                if (keys == null)
                {
                    File.Delete(path);
                }
                else
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllText(path, keys);
                }
                action();
            }
            finally
            {
                if (saved != null) File.WriteAllText(path, saved);
                else File.Delete(path);
            }
        }
    }
}
