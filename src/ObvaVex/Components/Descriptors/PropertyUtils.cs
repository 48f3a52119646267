/*
 * Reads the property that a lambda expression such as () => this.Name refers to. A property of a
 * value type comes wrapped in a conversion to object, which is unwrapped first.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace ObvaVex.Components.Descriptors
{
    /// <summary>
    /// Provides property functions based on expressions.
    /// </summary>
    public static class PropertyUtils
    {
        /// <summary>
        /// Gets the name of the property in the given expression.
        /// </summary>
        /// <param name="propertyExpression">Expression with property definition.</param>
        /// <returns>The property name.</returns>
        public static string GetPropertyName(Expression<Func<object>> propertyExpression)
            => GetPropertyInfo(propertyExpression).Name;

        /// <summary>
        /// Gets the <see cref="PropertyInfo"/> of the property in the given expression.
        /// </summary>
        /// <param name="propertyExpression">Expression with property definition.</param>
        /// <returns>The property information.</returns>
        public static PropertyInfo GetPropertyInfo(Expression<Func<object>> propertyExpression)
        {
            var body = propertyExpression.Body;
            if (body is UnaryExpression unary)
                body = unary.Operand;

            return (PropertyInfo)((MemberExpression)body).Member;
        }
    }
}
