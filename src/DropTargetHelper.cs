using System;
using System.Runtime.InteropServices;

namespace PelroLia
{
    /// <summary>
    /// COM-интерфейс помощника перетаскивания оболочки Windows
    /// </summary>
    [ComImport]
    [ComVisible(true)]
    [Guid("4657278B-411B-11D2-839A-00C04FD918D0")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDropTargetHelper
    {
        /// <summary>Курсор вошел в окно</summary>
        void DragEnter([In] IntPtr hwndTarget, [In, MarshalAs(UnmanagedType.Interface)] System.Runtime.InteropServices.ComTypes.IDataObject dataObject, [In] ref Win32Point pt, [In] int effect);

        /// <summary>Курсор покинул окно</summary>
        void DragLeave();

        /// <summary>Курсор перемещается над окном</summary>
        void DragOver([In] ref Win32Point pt, [In] int effect);

        /// <summary>Данные отпущены над окном</summary>
        void Drop([In, MarshalAs(UnmanagedType.Interface)] System.Runtime.InteropServices.ComTypes.IDataObject dataObject, [In] ref Win32Point pt, [In] int effect);

        /// <summary>Показать / скрыть изображение перетаскивания</summary>
        void Show([In] bool show);
    }

    /// <summary>
    /// Структура курсора на экране пользователя
    /// </summary>
    public struct Win32Point
    {
        /// <summary>Положение курсора по горизонтали</summary>
        public Int32 x;
        /// <summary>Положение курсора по вертикали</summary>
        public Int32 y;
    };
}
