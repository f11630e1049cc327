// Stand-in for the licensing vendor's activation wizard (namespace Qdarc.QlmWizard): a plain
// Windows Forms dialog. The licence server cannot be had, so every activation is refused.
using System.Windows.Forms;

namespace Qdarc.QlmWizard
{
    /// <summary>
    /// Asks for an activation key and tries to activate it.
    /// </summary>
    public class LicenseActivationFrm : Form
    {
        public LicenseActivationFrm()
        {
            Text = "License activation";
            Width = 420;
            Height = 150;
            var keyBox = new TextBox { Left = 10, Top = 10, Width = 380 };
            var activate = new Button { Text = "Activate", Left = 230, Top = 50 };
            var cancel = new Button { Text = "Cancel", Left = 315, Top = 50, DialogResult = DialogResult.Cancel };
            activate.Click += (s, e) => MessageBox.Show(this, "The licence server refused the activation.", Text);
            Controls.AddRange(new Control[] { keyBox, activate, cancel });
            CancelButton = cancel;
        }
    }
}
