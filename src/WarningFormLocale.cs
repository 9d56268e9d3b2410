/*
 * Holds the warning window's title, "don't show again" text and column header.
 */
using System.Windows.Forms;
using System.Resources;

namespace PelroLia
{
    public class WarningFormLocale
    {
        public string Title = "Внимание";
        public string DisableWarning = "Не показывать снова";
        public string EnableWarningColumnHeader = "Проверять патчи";
    }
}
