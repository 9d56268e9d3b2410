using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using PelroLia.ViewModels;

namespace PelroLia
{
    /// <summary>
    /// Data binding on .NET Framework follows INotifyPropertyChanged of the view models; Mono's
    /// follows only "PropertyNameChanged" events, so under Mono a view model change would never
    /// reach its control. Register gives every view model such an event per property there, and
    /// IPAddress the text converter that Mono's binding parses with; on .NET nothing is changed.
    /// </summary>
    internal static class BindingNotifications
    {
        static bool _registered;
        static Binding _takingIn;
        static readonly ConditionalWeakTable<BindingSource, object> _followed = new ConditionalWeakTable<BindingSource, object>();

        public static void Register()
        {
            if (_registered || Type.GetType("Mono.Runtime") == null) return;
            _registered = true;
            TypeDescriptor.AddProvider(new Provider(TypeDescriptor.GetProvider(typeof(ViewModelBase))), typeof(ViewModelBase));
            TypeDescriptor.AddAttributes(typeof(IPAddress), new TypeConverterAttribute(typeof(IPAddressConverter)));
        }

        /// <summary>
        /// Mono's BindingSource, unlike .NET's, does not pass a PropertyChanged of its current item
        /// on to the bindings made through it, nor does the source it makes for a list member of
        /// the item (a grid's DataMember) follow it to another item. Once registered, Follow reads
        /// a property anew into the bindings of that property whenever the item raises
        /// PropertyChanged, and hooks the member sources to the source by setting them anew, once
        /// per source. It returns the binding.
        /// </summary>
        public static Binding Follow(BindingSource source, Binding binding)
        {
            if (!_registered) return binding;
            // As on .NET, a value is not read back into the control it is being taken from, which
            // would rewrite a text as it is typed: that lasts from Parse to BindingComplete, which
            // Mono raises for formatting bindings alone, the only ones whose text it rewrites.
            if (binding.FormattingEnabled)
            {
                binding.Parse += (s, e) => _takingIn = binding;
                binding.BindingComplete += (s, e) => _takingIn = null;
            }
            if (_followed.TryGetValue(source, out _)) return binding;
            _followed.Add(source, null);
            INotifyPropertyChanged item = null;
            PropertyChangedEventHandler changed = (s, e) =>
            {
                foreach (Binding bound in source.CurrencyManager.Bindings)
                {
                    if (bound != _takingIn && (string.IsNullOrEmpty(e.PropertyName) || bound.BindingMemberInfo.BindingField == e.PropertyName))
                        bound.ReadValue();
                }
            };
            EventHandler follow = (s, e) =>
            {
                if (item != null) item.PropertyChanged -= changed;
                item = source.Current as INotifyPropertyChanged;
                if (item != null) item.PropertyChanged += changed;
            };
            source.DataSourceChanged += follow;
            follow(source, EventArgs.Empty);
            foreach (var member in source.GetItemProperties(null).Cast<PropertyDescriptor>().Where(x => typeof(IList).IsAssignableFrom(x.PropertyType)))
            {
                var list = (BindingSource)((ICurrencyManagerProvider)source).GetRelatedCurrencyManager(member.Name).List;
                list.DataSource = null;
                list.DataSource = source;
                list.DataMember = member.Name;
            }
            return binding;
        }

        /// <summary>
        /// .NET's binding parses a text into a type that has no converter with the type's
        /// Parse(string); Mono's parses through a converter alone.
        /// </summary>
        sealed class IPAddressConverter : TypeConverter
        {
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) => value is string text ? IPAddress.Parse(text) : base.ConvertFrom(context, culture, value);
        }

        sealed class Provider : TypeDescriptionProvider
        {
            public Provider(TypeDescriptionProvider parent) : base(parent)
            {
            }

            public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
            {
                return new Descriptor(base.GetTypeDescriptor(objectType, instance));
            }
        }

        sealed class Descriptor : CustomTypeDescriptor
        {
            public Descriptor(ICustomTypeDescriptor parent) : base(parent)
            {
            }

            public override EventDescriptorCollection GetEvents() => AddChangedEvents(base.GetEvents());

            public override EventDescriptorCollection GetEvents(Attribute[] attributes) => AddChangedEvents(base.GetEvents(attributes));

            /// <summary>
            /// A "NameChanged" event for every property that has none.
            /// </summary>
            EventDescriptorCollection AddChangedEvents(EventDescriptorCollection events)
            {
                var added = base.GetProperties().Cast<PropertyDescriptor>()
                    .Where(x => events.Find(x.Name + "Changed", false) == null)
                    .Select(x => (EventDescriptor)new ChangedEvent(x.Name));
                return new EventDescriptorCollection(events.Cast<EventDescriptor>().Concat(added).ToArray());
            }
        }

        /// <summary>
        /// "NameChanged" of a view model: raised by its PropertyChanged for that name.
        /// </summary>
        sealed class ChangedEvent : EventDescriptor
        {
            readonly string _property;
            readonly Dictionary<Tuple<object, Delegate>, PropertyChangedEventHandler> _hooks = new Dictionary<Tuple<object, Delegate>, PropertyChangedEventHandler>();

            public ChangedEvent(string property) : base(property + "Changed", new Attribute[0])
            {
                _property = property;
            }

            public override Type ComponentType => typeof(ViewModelBase);
            public override Type EventType => typeof(EventHandler);
            public override bool IsMulticast => true;

            public override void AddEventHandler(object component, Delegate value)
            {
                PropertyChangedEventHandler hook = (s, e) =>
                {
                    if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == _property) ((EventHandler)value)(component, EventArgs.Empty);
                };
                lock (_hooks) _hooks[Tuple.Create(component, value)] = hook;
                ((INotifyPropertyChanged)component).PropertyChanged += hook;
            }

            public override void RemoveEventHandler(object component, Delegate value)
            {
                PropertyChangedEventHandler hook;
                lock (_hooks)
                {
                    if (!_hooks.TryGetValue(Tuple.Create(component, value), out hook)) return;
                    _hooks.Remove(Tuple.Create(component, value));
                }
                ((INotifyPropertyChanged)component).PropertyChanged -= hook;
            }
        }
    }
}
