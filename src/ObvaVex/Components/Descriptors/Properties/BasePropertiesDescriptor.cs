/*
 * Presents one wrapped value to property-grid style views through ICustomTypeDescriptor.
 * Initialize stores the owning component and the value and subscribes to the value's
 * PropertyChanged. Deinitialize undoes this and disposes the cached property descriptors, and
 * disposal calls Deinitialize. Derived classes supply the property list once through
 * GetPropertyDescriptors. Each change of the wrapped value is routed to the matching descriptor
 * or, for RefreshProperties.All properties, to the owning component. Validation queries are
 * forwarded to the wrapped value and return null when it does not implement IDataErrorInfo.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ObvaVex.Components.Descriptors.Properties
{
    /// <summary>
    /// Provides a <see cref="IPropertiesDescriptor"/> aware
    /// base class to derive from.
    /// </summary>
    public abstract class BasePropertiesDescriptor : DisposableEntity, ICustomTypeDescriptor, IDataErrorInfo, IPropertiesDescriptor
    {
        /// <summary>
        /// Gets the <see cref="IDataErrorInfo.Error"/>,
        /// that is delegated to the <see cref="Value"/>.
        /// </summary>
        /// <value>Delegated error.</value>
        public string Error => (value as IDataErrorInfo)?.Error;

        /// <summary>
        /// Gets the <see cref="IDataErrorInfo.Error"/>,
        /// that is delegated to the <see cref="Value"/>.
        /// </summary>
        /// <value>Delegated error.</value>
        public string this[string columnName] => (value as IDataErrorInfo)?[columnName];

        /// <summary>
        /// Gets the property title.
        /// </summary>
        /// <value>The property title.</value>
        public virtual string PropertyTitle => string.Empty;

        /// <summary>
        /// Gets the <see cref="Type"/> of property.
        /// </summary>
        /// <value>The property <see cref="Type"/> name.</value>
        public virtual string PropertyType => string.Empty;

        /// <summary>
        /// Gets the <see cref="component"/>.
        /// </summary>
        /// <value>The component.</value>
        public object Component => component;

        /// <summary>
        /// Gets the <see cref="value"/>.
        /// </summary>
        /// <value>The value.</value>
        public object Value => value;

        /// <summary>
        /// Gets the attributes.
        /// </summary>
        /// <returns>The attributes.</returns>
        public AttributeCollection GetAttributes()
        {
            // The metadata calls pass true for noCustomTypeDesc, so TypeDescriptor reads this
            // class's reflected metadata instead of calling back into this ICustomTypeDescriptor
            // implementation, which would recurse.
            return TypeDescriptor.GetAttributes(this, true);
        }

        /// <summary>
        /// Gets the class name.
        /// </summary>
        /// <returns>The class name.</returns>
        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        /// <summary>
        /// Gets the name of the component.
        /// </summary>
        /// <returns>The component name.</returns>
        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        /// <summary>
        /// Gets the converter.
        /// </summary>
        /// <returns>The type converter.</returns>
        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        /// <summary>
        /// Gets the default event.
        /// </summary>
        /// <returns>The event descriptor.</returns>
        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        /// <summary>
        /// Gets the default property.
        /// </summary>
        /// <returns>The properties descriptor.</returns>
        public PropertyDescriptor GetDefaultProperty()
        {
            // Unlike the other metadata calls, the default property is looked up on the wrapped
            // value rather than on this descriptor.
            return TypeDescriptor.GetDefaultProperty(value, true);
        }

        /// <summary>
        /// Gets the editor.
        /// </summary>
        /// <param name="editorBaseType">Type of the editor base.</param>
        /// <returns>The editor.</returns>
        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        /// <summary>
        /// Gets the events.
        /// </summary>
        /// <param name="attributes">The attributes.</param>
        /// <returns>Collection of event descriptor definitions.</returns>
        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        /// <summary>
        /// Gets the events.
        /// </summary>
        /// <returns></returns>
        public EventDescriptorCollection GetEvents()
        {
            // Null asks for the events without attribute filtering.
            return GetEvents(null);
        }

        /// <summary>
        /// Gets the properties.
        /// </summary>
        /// <param name="attributes">The attributes.</param>
        /// <returns>Property descrptor collection.</returns>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // Built on the first call and cached until Deinitialize, so the attributes passed on
            // later calls are ignored; GetProperties() and GetProperties(filter) return the same
            // collection after the first call.
            if (propertyDescriptors == null)
            {
                propertyDescriptors = new PropertyDescriptorCollection(GetPropertyDescriptors(attributes).ToArray());
            }
            return propertyDescriptors;
        }

        /// <summary>
        /// Gets the properties.
        /// </summary>
        /// <returns>Property descrptor collection.</returns>
        public PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(null);
        }

        /// <summary>
        /// Gets the property owner.
        /// </summary>
        /// <param name="pd">The target property descriptor.</param>
        /// <returns>Owner instance.</returns>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            // Every listed descriptor gets this descriptor as its owner, so their GetValue and
            // SetValue receive this object, not the wrapped value.
            return this;
        }

        /// <summary>
        /// Initialize the current <see cref="IPropertiesDescriptor"/> with
        /// the given <paramref name="component"/>
        /// and <paramref name="value"/> arguments.
        /// </summary>
        /// <param name="component">Component owner.</param>
        /// <param name="value">Target instance.</param>
        public virtual void Initialize(object component, object value)
        {
            this.component = component;
            this.value = value;

            // Only values that raise PropertyChanged are watched; for other values
            // OnInstanceChanged never runs and no refresh happens on change.
            if (this.value is INotifyPropertyChanged notifiable)
            {
                notifiable.PropertyChanged += OnInstanceChanged;
            }
        }

        /// <summary>
        /// Deinitialize the current <see cref="IPropertiesDescriptor"/> object.
        /// </summary>
        public virtual void Deinitialize()
        {
            // Unsubscribes before value is cleared below, because the type test needs the value to
            // reach the event source.
            if (this.value is INotifyPropertyChanged notifiable)
            {
                notifiable.PropertyChanged -= OnInstanceChanged;
            }

            if (propertyDescriptors != null)
            {
                // Descriptors such as DynamicPropertyDescriptor are IDisposable and release their
                // cached nested values here; setting the cache to null lets the next GetProperties
                // rebuild it.
                foreach (var property in propertyDescriptors)
                {
                    if (property is IDisposable disposable)
                    {
                        disposable.Dispose();
                    }
                }
                propertyDescriptors = null;
            }

            // From here on, Component and Value are null, and Error and the indexer return null.
            component = null;
            value = null;
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Views that show the descriptor itself display the wrapped value's text, or an empty
            // string when nothing is wrapped.
            if (value == null)
            {
                return string.Empty;
            }
            else
            {
                return value.ToString();
            }
        }

        /// <summary>
        /// Implemented to dispose the current <see cref="IDisposable"/> object.
        /// </summary>
        protected override void OnDispose()
        {
            // Deinitialize runs before the base disposal, so subscriptions and nested descriptors
            // are released while the fields still reference them.
            Deinitialize();
            base.OnDispose();
        }

        /// <summary>
        /// Creates the descriptor collection helper.
        /// </summary>
        /// <param name="attributes">The attributes.</param>
        /// <returns>The descriptor collection.</returns>
        protected abstract IList<PropertyDescriptor> GetPropertyDescriptors(Attribute[] attributes);

        private object component;
        private PropertyDescriptorCollection propertyDescriptors;
        private object value;

        private void OnInstanceChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes that arrive before the first GetProperties call have no descriptors to
            // refresh and are dropped.
            if (propertyDescriptors == null)
                return;

            // Lookup by the raised name is case-sensitive; a change for a property not in the
            // collection finds nothing and is ignored.
            var changedDescriptor = propertyDescriptors.Find(e.PropertyName, false);
            if (changedDescriptor == null)
                return;

            var attribute = changedDescriptor.Attributes.OfType<RefreshPropertiesAttribute>().FirstOrDefault();
            // RefreshProperties.All marks a property whose change affects the others, so the whole
            // set is handed to the component when it implements IRefreshPropertyDescriptor. Any
            // other attribute value, or no attribute, refreshes only the changed descriptor.
            if ((attribute != null) && (attribute.RefreshProperties == RefreshProperties.All))
            {
                // default semantic for refreshing properties
                if (component is IRefreshPropertyDescriptor refreshable)
                {
                    // The component receives this descriptor as the argument. When All is set and
                    // the component cannot refresh, the changed descriptor is not refreshed
                    // either, because the else branch is skipped.
                    refreshable.RefreshValue(this);
                }
            }
            else if (changedDescriptor is IRefreshPropertyDescriptor refreshableDescriptor)
            {
                refreshableDescriptor.RefreshValue(this);
            }
        }
    }
}
