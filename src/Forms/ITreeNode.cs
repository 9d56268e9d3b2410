using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace PelroLia.Forms
{
    /// <summary>
    /// Интерфейс событий на рост дерева + клики по дереву
    /// </summary>
    public interface ITreeNodeExpanded
    {
        /// <summary>
        /// Событие роста в дереве
        /// </summary>
        /// <param name="e"></param>
        void OnExpanded(TreeViewEventArgs e);

        /// <summary>
        /// Событие пропуска в дереве
        /// </summary>
        /// <param name="e"></param>
        void OnCollapsed(TreeViewEventArgs e);
    }

    /// <summary>
    /// Интерфейсы событий при щелчках по дереву
    /// </summary>
    public interface ITreeNodeMouseEvents
    {
        /// <summary>
        /// Событие микликания по дереву
        /// </summary>
        /// <param name="e"></param>
        void OnClick(TreeNodeMouseClickEventArgs e);

        /// <summary>
        /// Событие двойного кликанья по дереву
        /// </summary>
        /// <param name="e"></param>
        void OnDoubleClick(TreeNodeMouseClickEventArgs e);

        /// <summary>
        /// Событие, когда открепляется курсор на дереве
        /// </summary>
        /// <param name="e"></param>
        void OnMouseDown(MouseEventArgs e);

        /// <summary>
        /// Событие, когда курсор прикреляется на дереве
        /// </summary>
        /// <param name="e"></param>
        void OnMouseUp(MouseEventArgs e);

        /// <summary>
        /// Событие, когда курсор покидыает дерева
        /// </summary>
        /// <param name="e"></param>
        void OnMouseLeave(EventArgs e);
    }

    /// <summary>
    /// Интерфейс требующий событий над действия над выбранными нодами
    /// </summary>
    public interface ITreeNodeSelect
    {
        /// <summary>
        /// Событие для нода перером выборкой
        /// </summary>
        /// <param name="e"></param>
        void OnBeforeSelected(TreeViewCancelEventArgs e);

        /// <summary>
        /// Собитие, когда нод выбран
        /// </summary>
        /// <param name="e"></param>
        void OnAfterSelect(TreeViewEventArgs e);
    }

    /// <summary>
    /// Интерфейс, уведомляющий нок о нажаті клавиш
    /// </summary>
    public interface INotifyKeyDown
    {
        /// <summary>
        /// событи, когда производится клик
        /// </summary>
        event KeyEventHandler KeyDown;
    }

    /// <summary>
    /// Интерфейс, наблюдающий за возростом клика
    /// </summary>
    public interface ITreeNodeChecked
    {
        /// <summary>
        /// Событие когда возростает клик на ноде
        /// </summary>
        /// <param name="e"></param>
        void OnChecked(TreeViewEventArgs e);
    }

    /// <summary>
    /// Интрефейс требующий аргументы по отрисовке ноде на дереве
    /// </summary>
    public interface ITreeNodeDrawing
    {
        /// <summary>
        /// Аргументы по отрисовке ноде на дереве
        /// </summary>
        /// <param name="treeView"></param>
        /// <param name="e"></param>
        /// <param name="bounds"></param>
        /// <param name="sizes"></param>
        void Draw(DataTreeView treeView, DrawTreeNodeEventArgs e, Rectangle bounds, IList<int> sizes);

        /// <summary>
        /// Проверяет размеры ноде на дереве
        /// </summary>
        /// <param name="treeView"></param>
        /// <param name="value"></param>
        void CheckSizes(DataTreeView treeView, IList<int> value);
    }

    /// <summary>
    /// Интерфейс требующий аргументов от нажаті клавиш
    /// </summary>
    public interface ITreeNodeKeyboardEvents
    {
        /// <summary>
        /// Метод, проверяющий аргументы нажаті клавиш
        /// </summary>
        /// <param name="e"></param>
        void OnKeyPress(KeyPressEventArgs e);
    }
}
