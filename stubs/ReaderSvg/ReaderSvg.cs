// Stand-in for the licensed SVG reader component (namespaces Ab2d and Ab2d.Licensing.ReaderSvg).
// Its licence check stays in force: it accepts no licence, and without one ReaderSvg refuses to
// read.
using System;
using System.Windows.Controls;

namespace Ab2d
{
    /// <summary>
    /// Reads an SVG file into WPF elements; refuses while the component has no licence.
    /// </summary>
    public class ReaderSvg
    {
        public Viewbox Read(string fileName)
        {
            throw new InvalidOperationException("ReaderSvg has no valid licence and reads no file: " + fileName);
        }

        public string GetXaml()
        {
            throw new InvalidOperationException("ReaderSvg has no valid licence and gives no XAML.");
        }
    }
}

namespace Ab2d.Licensing.ReaderSvg
{
    /// <summary>
    /// Takes the licence of the component; this stand-in accepts none.
    /// </summary>
    public static class LicenseHelper
    {
        public static void SetLicense(string licenseOwner, string licenseType, string license)
        {
        }
    }
}
