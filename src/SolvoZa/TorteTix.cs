using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using PelroLia;
using static PelroLia.LocaleBase;

namespace SolvoZa
{
    /// <summary>
    /// The About box and the restart after a language change.
    /// </summary>
    public static class TorteTix
    {
        public static void ShowAboutBox()
        {
            var company = State.Current.Lang == Language.Ru ? OEM.CompanyNameFullRu : OEM.CompanyNameFullEn;
            var text = $"{OEM.Product}\r\n{Locale.BaseDevice.Version} {Application.ProductVersion}\r\n{company}";
            MessageBox.Show(Form.ActiveForm, text, Locale.MainForm.About, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Starts the program anew once the main window has closed; the new process waits for
        /// this one to let the single-instance guard go.
        /// </summary>
        public static void Restart()
        {
            if (Application.OpenForms.Cast<Form>().Any(x => x is MainForm && x.Visible))
            {
                return;
            }
            Process.Start(Application.ExecutablePath, "/restart");
        }
    }
}
