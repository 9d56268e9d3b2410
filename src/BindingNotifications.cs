using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PelroLia.ViewModels;

namespace PelroLia
{
    /// <summary>
    /// Data binding on .NET Framework follows INotifyPropertyChanged of the view models; Mono's
    /// follows only "PropertyNameChanged" events, so under Mono a view model change would never
    /// reach its control. Register gives every view model such an event per property there; on
    /// .NET nothing is changed.
    /// </summary>
    internal static class BindingNotifications
    {
        static bool _registered;

        public static void Register()
        {
            if (_registered || Type.GetType("Mono.Runtime") == null) return;
            _registered = true;
            TypeDescriptor.AddProvider(new Provider(TypeDescriptor.GetProvider(typeof(ViewModelBase))), typeof(ViewModelBase));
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
