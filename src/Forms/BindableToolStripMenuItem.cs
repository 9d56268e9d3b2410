/*
 * Lets a menu item take part in Windows Forms data binding by implementing IBindableComponent,
 * with its binding context and bindings collection both created lazily on first access.
 */
using System.ComponentModel;
using System.Windows.Forms;

// ReSharper disable CheckNamespace

namespace PelroLia.Forms
{
    /// <summary>
    ///     Represent the bindable version of <see cref="ToolStripMenuItem" />.
    /// </summary>
    public class BindableToolStripMenuItem : ToolStripMenuItem, IBindableComponent
    {
        #region Fields
        private BindingContext _bindingContext;
        private ControlBindingsCollection _dataBindings;
        #endregion

        #region Properties

        /// <inheritdoc />
        [Browsable(false)]
        public BindingContext BindingContext
        {
            // A BindingContext is created on first read if none was set; assigning null makes the
            // next read create a fresh one.
            get => _bindingContext ?? (_bindingContext = new BindingContext());
            set => _bindingContext = value;
        }

        /// <inheritdoc />
        public ControlBindingsCollection DataBindings =>
            _dataBindings ?? (_dataBindings = new ControlBindingsCollection(this));

        #endregion
    }
}
