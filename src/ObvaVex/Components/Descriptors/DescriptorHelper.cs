/*
 * Finds which registered descriptor implementation serves a target type and resolves an instance
 * of it from the IoC container. GetDescriptorType scans the implementation types that the
 * container reports for the descriptor interface and matches their TypeDescriptorAttribute entries
 * against the target type. GetDescriptor turns the matched type into an instance, and the object
 * overload uses the instance's runtime type, so it needs a non-null instance.
 */
using GalaSoft.MvvmLight.Ioc;
using ObvaVex.Components.Attributes;
using ObvaVex.Components.DataModels;
using System;
using System.Linq;
using System.Reflection;

namespace ObvaVex.Components.Descriptors
{
    /// <summary>
    /// Provides additional descriptor functions.
    /// </summary>
    public static class DescriptorHelper
    {
        /// <summary>
        /// Gets a suitable <see cref="IDescriptor"/> for the given
        /// <paramref name="instance"/> registered on the <see cref="SimpleIoc"/> container.
        /// </summary>
        /// <typeparam name="T">
        /// <see cref="Type"/> of <see cref="IDescriptor"/>.
        /// </typeparam>
        /// <param name="instance">Target instance.</param>
        /// <returns>
        /// A suitable <see cref="IDescriptor"/>; otherwise, <c>null</c>.
        /// </returns>
        public static T GetDescriptor<T>(object instance)
            where T : class, IDescriptor
            => GetDescriptor<T>(instance.GetType());

        /// <summary>
        /// Gets a suitable <see cref="IDescriptor"/> for the given
        /// <paramref name="targetType"/> registered on the <see cref="SimpleIoc"/> container.
        /// </summary>
        /// <typeparam name="T">
        /// <see cref="Type"/> of <see cref="IDescriptor"/>.
        /// </typeparam>
        /// <param name="targetType">Target <see cref="Type"/>.</param>
        /// <returns>
        /// A suitable <see cref="IDescriptor"/>; otherwise, <c>null</c>.
        /// </returns>
        public static T GetDescriptor<T>(Type targetType)
            where T : class, IDescriptor
        {
            // A null type means no implementation declared this target, and the caller gets null
            // instead of an exception.
            var descriptorType = GetDescriptorType<T>(targetType);
            if (descriptorType != null)
            {
                // Resolved by the concrete type that matched and cast to T, because the container
                // call is typed as object.
                return (T)IoC.Instance.Resolve<object>(descriptorType);
            }

            return default(T);
        }

        /// <summary>
        /// Gets a suitable <see cref="IDescriptor"/> for the given
        /// <paramref name="targetType"/> registered on the <see cref="SimpleIoc"/> container.
        /// </summary>
        /// <typeparam name="T">
        /// <see cref="Type"/> of <see cref="IDescriptor"/>.
        /// </typeparam>
        /// <param name="targetType">Target <see cref="Type"/>.</param>
        /// <returns>
        /// A suitable <see cref="IDescriptor"/>; otherwise, <c>null</c>.
        /// </returns>
        public static Type GetDescriptorType<T>(Type targetType)
            where T : IDescriptor
        {
            // Implementations are checked in the order ResolveTypes returns them, and the first
            // match wins, so when two descriptors declare the same target, that order decides.
            foreach (var implementation in IoC.Instance.ResolveTypes(typeof(T)))
            {
                var resolver = implementation.GetCustomAttributes<TypeDescriptorAttribute>().ToList();
                foreach (TypeDescriptorAttribute item in resolver)
                {
                    // The comparison is exact type equality: a descriptor declared for Animal is
                    // not found for Dog even when Dog derives from Animal, and a descriptor
                    // declared for an interface never matches a concrete class.
                    if ((item != null) && (item.TargetType == targetType))
                    {
                        return implementation;
                    }
                }
            }
            return null;
        }
    }
}
