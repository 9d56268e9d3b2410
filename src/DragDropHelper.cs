using System.Runtime.InteropServices;

namespace PelroLia
{
    /// <summary>
    /// The shell's drag image helper (CLSID_DragDropHelper); used through IDropTargetHelper.
    /// </summary>
    [ComImport]
    [Guid("4657278A-411B-11D2-839A-00C04FD918D0")]
    public class DragDropHelper
    {
    }
}
