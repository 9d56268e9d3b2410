/*
 * Builds Windows Forms Binding objects that tie control properties (Enabled, Visible, Text,
 * DataSource and SelectedIndex) to view model properties, either directly on a view model or
 * through a BindingSource. Each helper narrows one general CreateBinding. Enabled and visible
 * bindings default to one-way, while text, data source and selected index bindings are two-way.
 * The BindingSource forms also pass the binding through BindingNotifications.Follow and accept a
 * value to use for null. AddBinding attaches a finished binding to a control.
 */
using System.Windows.Forms;

namespace PelroLia.ViewModels
{
    public static class ViewModelExtensions
    {
        public static Binding CreateBinding(this ViewModelBase vm, string targetPropertyName, string sourcePropertyName, bool oneWay = false, bool formattingEnabled = false)
        {
            // One-way bindings never write back to the source; others write on every change of the
            // control property.
            // FormattingEnabled is set again since Mono's Binding drops the constructor's value.
            return new Binding(targetPropertyName, vm, sourcePropertyName, formattingEnabled,
                oneWay ? DataSourceUpdateMode.Never : DataSourceUpdateMode.OnPropertyChanged) { FormattingEnabled = formattingEnabled };
        }

        public static Binding CreateBinding(this BindingSource bs, string targetPropertyName, string sourcePropertyName, bool oneWay = false, object nullValue = null, bool formattingEnabled = false)
        {
            // nullValue becomes the Binding's null value, and the new binding goes through
            // BindingNotifications.Follow with its source before being returned.
            return BindingNotifications.Follow(bs, new Binding(targetPropertyName, bs, sourcePropertyName, formattingEnabled,
                oneWay ? DataSourceUpdateMode.Never : DataSourceUpdateMode.OnPropertyChanged, nullValue) { FormattingEnabled = formattingEnabled });
        }

        public static Binding CreateEnabledBinding(this ViewModelBase vm, string sourcePropertyName, bool oneWay = true)
        {
            // Enabled bindings default to one-way, so the control never writes Enabled back into
            // the view model.
            return CreateBinding(vm, nameof(Control.Enabled), sourcePropertyName, oneWay);
        }

        public static Binding CreateEnabledBinding(this IsEnabledViewModelBase vm, bool oneWay = true)
        {
            // Binds Enabled to the view model's own IsEnabled flag.
            return CreateEnabledBinding(vm, nameof(vm.IsEnabled), oneWay);
        }

        public static Binding CreateEnabledBinding(this BindingSource bs, string sourcePropertyName, bool oneWay = true)
        {
            // false is passed as the null value, so the control shows as disabled when the source
            // value is null.
            return CreateBinding(bs, nameof(Control.Enabled), sourcePropertyName, oneWay, false);
        }

        public static Binding CreateEnabledBinding(this BindingSource bs, bool oneWay = true)
        {
            // Binds Enabled to IsEnabled of the object current in the BindingSource.
            return CreateEnabledBinding(bs, nameof(IsEnabledViewModelBase.IsEnabled), oneWay);
        }

        public static Binding CreateVisibleBinding(this ViewModelBase vm, string sourcePropertyName, bool oneWay = true)
        {
            return CreateBinding(vm, nameof(Control.Visible), sourcePropertyName, oneWay);
        }

        public static Binding CreateVisibleBinding(this IsEnabledViewModelBase vm, bool oneWay = true)
        {
            return CreateVisibleBinding(vm, nameof(vm.IsVisible), oneWay);
        }

        public static Binding CreateVisibleBinding(this BindingSource bs, string sourcePropertyName, bool nullValue = true, bool oneWay = true)
        {
            // nullValue defaults to true, so the control stays shown when the source value is
            // null.
            return CreateBinding(bs, nameof(Control.Visible), sourcePropertyName, oneWay, nullValue);
        }

        public static Binding CreateVisibleBinding(this BindingSource bs, bool nullValue = true, bool oneWay = true)
        {
            // Binds Visible to IsVisible of the object current in the BindingSource.
            return CreateVisibleBinding(bs, nameof(IsEnabledViewModelBase.IsVisible), nullValue, oneWay);
        }

        public static Binding CreateTextBinding(this ViewModelBase vm, string sourcePropertyName, bool formattingEnabled = false)
        {
            // Text bindings are two-way, written back on each change, and formatting stays off
            // unless requested.
            return CreateBinding(vm, nameof(Control.Text), sourcePropertyName, false, formattingEnabled);
        }

        public static Binding CreateTextBinding(this BindingSource bs, string sourcePropertyName, bool formattingEnabled = false)
        {
            return CreateBinding(bs, nameof(Control.Text), sourcePropertyName, false, null, formattingEnabled);
        }

        public static Binding CreateDataSourceBinding(this ViewModelBase vm, string sourcePropertyName)
        {
            // DataSource is bound two-way to the named list property.
            return CreateBinding(vm, nameof(ListControl.DataSource), sourcePropertyName, false);
        }

        public static Binding CreateDataSourceBinding(this BindingSource bs, string sourcePropertyName)
        {
            return CreateBinding(bs, nameof(ListControl.DataSource), sourcePropertyName, false, null, false);
        }

        public static Binding CreateDataSourceBinding(this ListSelectorViewModelBase vm)
        {
            // Binds DataSource to Items, the list that Update clears and refills.
            return CreateDataSourceBinding(vm, nameof(ListSelectorViewModelBase.Items));
        }

        public static Binding CreateDataSourceBinding(this BindingSource bs)
        {
            return CreateDataSourceBinding(bs, nameof(ListSelectorViewModelBase.Items));
        }

        public static Binding CreateSelectedIndexBinding(this ViewModelBase vm, string sourcePropertyName)
        {
            // SelectedIndex binds two-way, so a choice in the list control is written back into
            // the view model.
            return CreateBinding(vm, nameof(ComboBox.SelectedIndex), sourcePropertyName, false);
        }

        public static Binding CreateSelectedIndexBinding(this BindingSource bs, string sourcePropertyName)
        {
            return CreateBinding(bs, nameof(ComboBox.SelectedIndex), sourcePropertyName, false, null, false);
        }

        public static Binding CreateSelectedIndexBinding(this ListSelectorViewModelBase vm)
        {
            // Binds to SelectedIndex, whose setter raises SelectedIndexChanged on every write from
            // the control.
            return CreateSelectedIndexBinding(vm, nameof(ListSelectorViewModelBase.SelectedIndex));
        }

        public static Binding CreateSelectedIndexBinding(this BindingSource bs)
        {
            // Binds to SelectedIndex of the object current in the BindingSource.
            return CreateSelectedIndexBinding(bs, nameof(ListSelectorViewModelBase.SelectedIndex));
        }

        public static void AddBinding(this IBindableComponent control, Binding binding)
        {
            // The binding is added to the control's DataBindings collection.
            control.DataBindings.Add(binding);
        }
    }
}
