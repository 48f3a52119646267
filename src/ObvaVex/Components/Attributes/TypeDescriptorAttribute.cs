/*
 * Attribute that names a descriptor target type on a class. AllowMultiple is true and Inherited is
 * false, so one class may carry several of them and subclasses do not get them.
 */
using System;

namespace ObvaVex.Components.Attributes
{
    /// <summary>
    /// Represents attributes that provides an automatic translation of component (a class) to descriptor (IDescriptor interface).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class TypeDescriptorAttribute : Attribute
    {
        /// <summary>
        /// Gets the descriptor's target type.
        /// </summary>
        public Type TargetType { get; private set; }

        /// <summary>
        /// Creates a new instance of the <see cref="TypeDescriptorAttribute"/> class with the specified descriptor target type.
        /// </summary>
        /// <param name="targetType">Descriptor target type.</param>
        public TypeDescriptorAttribute(Type targetType)
        {
            // Stored as given; a null type is not rejected here.
            TargetType = targetType;
        }
    }
}
