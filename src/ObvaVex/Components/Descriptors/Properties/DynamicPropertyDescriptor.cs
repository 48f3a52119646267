/*
 * Exposes one property of a fixed owner object as a PropertyDescriptor whose value is fetched
 * lazily, wrapped for display and cached until refreshed. The property comes from a lambda
 * expression at construction, and the owner given then is used for every get, set and change
 * subscription, whatever component a caller passes. On the first GetValue the raw value is
 * wrapped: enumerables become a list of nested descriptors, types with a registered
 * IPropertiesDescriptor become a container-resolved descriptor, and properties with an editor
 * become an editor wrapper; other values stay as they are. RefreshValue and disposal release that
 * cache through ClearValue, which deinitializes nested descriptors and unsubscribes from
 * collection changes.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using ObvaVex.Utils;

namespace ObvaVex.Components.Descriptors.Properties
{
    /// <summary>
    /// Defines a custom property descriptor that is unaware of its owner class
    /// and allowing for dynamic refresh values based on the owner.
    /// </summary>
    public class DynamicPropertyDescriptor : PropertyDescriptor, IRefreshPropertyDescriptor, IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicPropertyDescriptor"/> class.
        /// </summary>
        /// <param name="propertyExpression">Expression with property definition.</param>
        /// <param name="component">Owner class instance.</param>
        /// <param name="attributes">Custom property attributes.</param>
        public DynamicPropertyDescriptor(Expression<Func<object>> propertyExpression, object component, Attribute[] attributes = null)
            : this(propertyExpression, component, false, attributes)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicPropertyDescriptor"/> class.
        /// </summary>
        /// <param name="propertyExpression">Expression with property definition.</param>
        /// <param name="component">Owner class instance.</param>
        /// <param name="propertyEditor">UI property editor.</param>
        /// <param name="attributes">Custom property attributes.</param>
        /// <exception cref="ArgumentNullException">propertyEditor</exception>
        public DynamicPropertyDescriptor(Expression<Func<object>> propertyExpression, object component, object propertyEditor, Attribute[] attributes = null)
            : this(propertyExpression, component, propertyEditor == null, attributes)
        {
            // The chained constructor has already run, so the name, PropertyInfo and descriptor
            // type are resolved before a null editor is rejected; a non-null editor always leaves
            // isReadOnly false.
            if (propertyEditor == null)
            {
                throw new ArgumentNullException(nameof(propertyEditor));
            }
            this.propertyEditor = propertyEditor;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicPropertyDescriptor"/> class.
        /// </summary>
        /// <param name="propertyExpression">Expression with property definition.</param>
        /// <param name="component">Owner class instance.</param>
        /// <param name="isReadOnly">Whether the property is readonly.</param>
        /// <param name="attributes">Custom property attributes.</param>
        public DynamicPropertyDescriptor(Expression<Func<object>> propertyExpression, object component, bool isReadOnly, Attribute[] attributes = null)
            : base(PropertyUtils.GetPropertyName(propertyExpression), attributes)
        {
            // The name passed to the base and this PropertyInfo both come from the same
            // expression.
            propertyInfo = PropertyUtils.GetPropertyInfo(propertyExpression);
            // Looked up once from the declared property type, not from the runtime value's type,
            // so a value of a derived type uses the descriptor registered for the declared type,
            // and none is found if only the derived type has one.
            propertyDescriptorType = DescriptorHelper.GetDescriptorType<IPropertiesDescriptor>(propertyInfo.PropertyType);
            this.component = component;
            this.isReadOnly = isReadOnly;
        }

        /// <summary>
        /// Gets the type of the value.
        /// </summary>
        /// <returns>Type of property value.</returns>
        public override Type PropertyType
        {
            get
            {
                // Without an owner, the descriptor reports string, matching GetValue, which then
                // returns an empty string.
                if (component == null)
                {
                    return EmptyType;
                }

                var type = propertyInfo.PropertyType;
                // The checks run in the same order as in GetValue, so the reported type fits the
                // wrapper GetValue returns; enumerables are reported as ICollection<object>, which
                // the List<object> wrapper implements.
                if (type.IsEnumerable(false))
                {
                    type = typeof(ICollection<object>);
                }
                else if (propertyDescriptorType != null)
                {
                    type = propertyDescriptorType;
                }
                else if (propertyEditor != null)
                {
                    type = typeof(EditablePropertyDescriptor);
                }

                return type;
            }
        }

        /// <summary>
        /// Gets when the current property descriptor supports
        /// change events.
        /// </summary>
        /// <returns><c>true</c> when supported; otherwise, <c>false</c>.</returns>
        public override bool SupportsChangeEvents
            => (component is INotifyPropertyChanged);

        /// <summary>
        /// Gets when the current property is readonly.
        /// </summary>
        /// <returns>Property readonly mode.</returns>
        public override bool IsReadOnly
        {
            get
            {
                // A read-only flag from the constructor wins; otherwise the property is read-only
                // when it has no public setter, for example one declared with a private set.
                if (isReadOnly == true)
                {
                    return true;
                }
                else if (propertyInfo.GetSetMethod(false) == null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Gets the type of the component.
        /// </summary>
        /// <returns>Component type.</returns>
        public override Type ComponentType
        {
            get
            {
                if (component == null)
                {
                    return EmptyType;
                }
                return component.GetType();
            }
        }

        /// <summary>
        /// Refreshes the current property value.
        /// </summary>
        /// <param name="component">Owner component instance.</param>
        public virtual void RefreshValue(object component)
        {
            // The argument is ignored and the stored owner is used. Clearing first means a
            // ValueChanged handler that calls GetValue gets a freshly built value.
            if (this.component != null)
            {
                ClearValue();

                // OnValueChanged invokes the handlers that AddValueChanged registered for the
                // stored owner.
                OnValueChanged(this.component, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets the property owner editor.
        /// </summary>
        /// <param name="editorBaseType">Type of the editor base.</param>
        /// <returns>The owner editor.</returns>
        public override object GetEditor(System.Type editorBaseType)
        {
            // A given editor object is returned for every editorBaseType; without one, the base
            // attribute-based lookup applies.
            return (propertyEditor != null) ? propertyEditor : base.GetEditor(editorBaseType);
        }

        /// <summary>
        /// Gets the property current value.
        /// </summary>
        /// <param name="component">Owner component instance.</param>
        /// <returns>The property value.</returns>
        public override object GetValue(object component)
        {
            // Without an owner there is nothing to read; the empty string matches the string type
            // that PropertyType reports in that case.
            if (this.component == null)
            {
                return string.Empty;
            }
            // Locks on the owner object, the same lock ClearValue takes, so a clear cannot
            // interleave with building the cached wrapper; any other code that locks on that owner
            // contends with both.
            lock (this.component)
            {
                // A cached value is returned as is, and once disposed the cleared null is returned
                // without fetching again. A raw null that needs no wrapping is never cached, so it
                // is read again on every call.
                if ((value != null) || (isDisposed == true))
                {
                    return value;
                }

                value = propertyInfo.GetValue(this.component);
                var valueType = propertyInfo.PropertyType;
                if (valueType.IsEnumerable(false))
                {
                    var instanceEnum = value as IEnumerable;

                    // The wrapper keeps the original enumerable as Value, so ClearValue can later
                    // remove the CollectionChanged handler added here; any change to the source
                    // collection triggers RefreshValue, which rebuilds the whole list.
                    var enumerableDescriptor = new EnumerablePropertyDescriptor(this.component, instanceEnum);
                    if (enumerableDescriptor.Value is INotifyCollectionChanged notifier)
                        notifier.CollectionChanged += OnCollectionChanged;

                    if (instanceEnum != null)
                    {
                        // Iterates over a copy made by ToList. Each item is replaced by its
                        // registered descriptor when one exists, so a list holding one instance of
                        // a registered type and one plain string yields one descriptor and the
                        // string itself.
                        foreach (var item in instanceEnum.Cast<object>().ToList())
                        {
                            var descriptor_ = DescriptorHelper.GetDescriptor<IPropertiesDescriptor>(item);
                            if (descriptor_ != null)
                            {
                                // Nested descriptors get the outer owner, not the list, as their
                                // component.
                                descriptor_.Initialize(this.component, item);
                                enumerableDescriptor.Add(descriptor_);
                            }
                            else
                            {
                                enumerableDescriptor.Add(item);
                            }
                        }
                    }
                    value = enumerableDescriptor;
                }
                else if (propertyDescriptorType != null)
                {
                    // Resolved through the container by the concrete type found at construction,
                    // then initialized with the raw value, which may be null.
                    var descriptor = IoC.Instance.Resolve<IPropertiesDescriptor>(propertyDescriptorType);

                    descriptor.Initialize(this.component, value);

                    value = descriptor;
                }
                else if (propertyEditor != null)
                {
                    // The wrapper keeps only the owner and raw value; the editor itself is
                    // returned by GetEditor.
                    value = new EditablePropertyDescriptor(this.component, value);
                }

                return value;
            }
        }

        /// <summary>
        /// Determines if the property can reset its current value.
        /// </summary>
        /// <param name="component">Owner component instance.</param>
        /// <returns><c>True</c> if value can be reseted; otherwise, <c>false</c>.</returns>
        public override bool CanResetValue(object component)
        {
            // No reset is offered, which matches the empty ResetValue below.
            return false;
        }

        /// <summary>
        /// Resets the value of the property.
        /// </summary>
        /// <param name="component">Owner component instance.</param>
        public override void ResetValue(object component)
        {
        }

        /// <summary>
        /// Determines whether the value of this property needs to be persisted.
        /// </summary>
        /// <param name="component">Owner component instance.</param>
        /// <returns><c>true</c> if value needs persistance; otherwise, <c>false</c>.</returns>
        public override bool ShouldSerializeValue(object component)
        {
            // Nothing is persisted through this descriptor.
            return false;
        }

        /// <summary>
        /// Attaches an <see cref="EventHandler" />
        /// to an owner component object that will be invoked
        /// whenever the <see cref="E:System.ComponentModel.PropertyDescriptor.ValueChanged"></see> event is raised.
        /// </summary>
        /// <param name="component">The component to which to attach to.</param>
        /// <param name="handler">A delegate that represents the method to attach to the event.</param>
        public override void AddValueChanged(object component, EventHandler handler)
        {
            // Handlers are registered against the stored owner whatever component the caller
            // passes, so the OnValueChanged call in RefreshValue reaches them; with no owner the
            // handler is not registered.
            if (this.component != null)
            {
                base.AddValueChanged(this.component, handler);
            }
        }

        /// <summary>
        /// Removes a handler for the <see cref="P:System.ComponentModel.PropertyDescriptor.ValueChanged"></see> event.
        /// </summary>
        /// <param name="component">The component for which to remove the attached event handler.</param>
        /// <param name="handler">A delegate that represents the method to remove from the event.</param>
        public override void RemoveValueChanged(object component, EventHandler handler)
        {
            // Mirrors AddValueChanged by using the stored owner, so the handler is removed under
            // the same key it was added with.
            if (this.component != null)
            {
                base.RemoveValueChanged(this.component, handler);
            }
        }

        /// <summary>
        /// Sets the value of the property.
        /// </summary>
        /// <param name="component">Owner component instance.</param>
        /// <param name="value">New value to set to.</param>
        public override void SetValue(object component, object value)
        {
            if (this.component != null)
            {
                // Writes through reflection to the stored owner. The refresh afterwards drops the
                // cached wrapper and notifies listeners, so the next read shows the new value.
                // Without an owner the call does nothing.
                propertyInfo.SetValue(this.component, value);

                RefreshValue(component);
            }
        }

        /// <summary>
        /// Releases the unmanaged resources used by the
        /// current <see cref="DynamicPropertyDescriptor" /> and optionally releases the managed resources.
        /// </summary>
        ~DynamicPropertyDescriptor()
        {
            // Only marks the object as disposed when it is collected without having been
            // disposed; managed cleanup runs only through Dispose.
            Dispose(false);
        }

        /// <summary>
        /// Provides a disposable pattern implementation,
        /// in this case at finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Cleanup has already run, so finalization is no longer needed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The type reported by PropertyType and ComponentType while no owner is set.
        /// </summary>
        private static readonly Type EmptyType = typeof(string);

        /// <summary>
        /// Item list shown for an enumerable property; Browsable(false) hides Component and Value
        /// from property views, so only the items appear.
        /// </summary>
        private class EnumerablePropertyDescriptor : List<object>
        {
            [Browsable(false)]
            public object Component { get; private set; }

            [Browsable(false)]
            public IEnumerable Value { get; private set; }

            public EnumerablePropertyDescriptor(object component, IEnumerable value)
            {
                Component = component;
                Value = value;
            }
        }

        /// <summary>
        /// Holds the owner and raw value for properties with an editor; both members are hidden
        /// from property views.
        /// </summary>
        private class EditablePropertyDescriptor
        {
            [Browsable(false)]
            public object Component { get; private set; }

            [Browsable(false)]
            public object Value { get; private set; }

            public EditablePropertyDescriptor(object component, object value)
            {
                Component = component;
                Value = value;
            }
        }

        private readonly object component;
        /// <summary>
        /// Set once by Dispose(bool); after that, GetValue returns the cleared cache instead of
        /// fetching.
        /// </summary>
        private bool isDisposed;
        private readonly bool isReadOnly;
        private readonly Type propertyDescriptorType;
        private readonly object propertyEditor;
        private readonly PropertyInfo propertyInfo;
        /// <summary>
        /// Cached wrapped value; null means not fetched yet, cleared, or a raw null that needed no
        /// wrapping.
        /// </summary>
        private object value;

        private void Dispose(bool disposing)
        {
            // Calling Dispose more than once runs the cleanup only once.
            if (isDisposed == false)
            {
                isDisposed = true;
                if (disposing)
                {
                    OnDispose();
                }
            }
        }

        /// <summary>
        /// Clears the value stored in the property descriptor
        /// to force it to refetch it in the next request.
        /// </summary>
        protected virtual void OnDispose()
        {
            ClearValue();
        }

        private void ClearValue()
        {
            // Without an owner nothing was ever cached, because GetValue returns before caching in
            // that case.
            if (component == null)
            {
                return;
            }
            lock (component)
            {
                if (value == null)
                {
                    return;
                }

                // Unsubscribes first, then deinitializes every nested descriptor and empties the
                // list, so the wrappers built for the old items are released before a rebuild.
                if (value is EnumerablePropertyDescriptor enumerator)
                {
                    if (enumerator.Value is INotifyCollectionChanged notifier)
                        notifier.CollectionChanged -= OnCollectionChanged;

                    foreach (var item in enumerator)
                    {
                        if (item is IPropertiesDescriptor descriptor)
                        {
                            descriptor.Deinitialize();
                        }
                    }
                    enumerator.Clear();
                }
                else if (propertyDescriptorType != null)
                {
                    // Only a wrapper resolved from a registered descriptor type is deinitialized;
                    // an editor wrapper or a plain value needs no release.
                    if (value is IPropertiesDescriptor descriptor)
                    {
                        descriptor.Deinitialize();
                    }
                }
                // Cleared under the lock, so the next GetValue rebuilds from the current property
                // value.
                value = null;
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any add, remove or reset of the source collection rebuilds the whole wrapper list
            // and raises ValueChanged; RefreshValue ignores the null argument.
            RefreshValue(null);
        }
    }
}
