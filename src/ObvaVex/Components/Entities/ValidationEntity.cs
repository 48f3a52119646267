/*
 * Keeps per-property validation messages in a dictionary keyed by property name and exposes them
 * through IDataErrorInfo. The dictionary is created only when the first real error arrives.
 * SetPropertyError is the only writer: it stores or removes a message, then raises change
 * notifications so bound views query the indexer, Error, ObjectError and ObjectHasErrors again.
 * Every reader treats a missing dictionary the same as an empty one, so an entity that never had
 * an error reports none.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ObvaVex.Components.Entities
{
    /// <summary>
    /// Represents an <see cref="NotificableEntity"/> with in-built validation support.
    /// </summary>
    public class ValidationEntity : NotificableEntity, IDataErrorInfo
    {
        #region Implementation of IDataErrorInfo

        /// <summary>
        /// Gets<see cref="ObjectError"/>,
        /// </summary>
        public string Error => ObjectError;

        /// <summary>
        /// Gets the <see cref="GetPropertyError"/>,
        /// </summary>
        public string this[string propertyName] => GetPropertyError(propertyName);

        #endregion

        /// <summary>
        /// Gets the properties errors.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> PropertiesErrors
            => propertiesErrors ?? new Dictionary<string, string>();

        /// <summary>
        /// Gets property error if there is any.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>Property error; otherwise, <c>null</c>.</returns>
        public virtual string GetPropertyError(string propertyName)
        {
            // Initialised only because TryGetValue needs an out target; a missing key and a
            // missing dictionary both end in null.
            var error = default(string);
            return ((propertiesErrors != null) && propertiesErrors.TryGetValue(propertyName, out error))
                ? error
                : default(string);
        }

        /// <summary>
        /// Gets the object error.
        /// </summary>
        public virtual string ObjectError =>
            !ObjectHasErrors ? string.Empty : string.Join(";\n", propertiesErrors.Values).Trim();

        /// <summary>
        /// Gets a value indicating whether the object has errors determined by errors relationships.
        /// </summary>
        /// <value><c>true</c> if object has errors; otherwise, <c>false</c>.</value>
        public virtual bool ObjectHasErrors =>
            ((propertiesErrors != null) && (propertiesErrors.Count > 0));

        /// <summary>
        /// Determines whether the given property has errors.
        /// </summary>
        /// <param name="name">Property name.</param>
        /// <returns><c>true</c> if the given property has errors; otherwise, <c>false</c>.</returns>
        public virtual bool PropertyHasError(string name)
            => ((propertiesErrors != null) && propertiesErrors.ContainsKey(name));

        /// <summary>
        /// Sets/Updates property error information.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="error">The error message.</param>
        public virtual void SetPropertyError(string propertyName, string error = null)
        {
            // Null and empty messages both clear the entry, so SetPropertyError("Name") with the
            // default argument removes any stored error for Name; removing from a missing
            // dictionary or for an absent key does nothing.
            if (string.IsNullOrEmpty(error) == true)
            {
                propertiesErrors?.Remove(propertyName);
            }
            else
            {
                if (propertiesErrors == null)
                {
                    // Created on the first non-empty error only, so the field stays null
                    // and ObjectHasErrors reads false until then.
                    propertiesErrors = new Dictionary<string, string>();
                }
                // The indexer overwrites, so a second message for the same property replaces the
                // first. Example: with Name → "Required" and Age → "Too low" stored, ObjectError
                // joins them in dictionary order into "Required;\nToo low".
                propertiesErrors[propertyName] = error;
            }

            // update property-associate information
            OnPropertyChanged(propertyName);
            // Raised on every call, even when nothing changed, because any set or removal can flip
            // ObjectHasErrors and change the joined text; the property's own name goes first so
            // views bound to it read this[propertyName] again.
            OnPropertyChanged(nameof(ObjectHasErrors));

            // update object-general information
            OnPropertyChanged(nameof(Error));
            OnPropertyChanged(nameof(ObjectError));
        }

        /// <summary>
        /// Tries get property error.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="error">The error.</param>
        /// <returns></returns>
        public virtual bool TryGetPropertyError(string name, out string error)
        {
            // Same lookup as GetPropertyError, but the bool separates a stored message from none.
            if ((propertiesErrors != null) && propertiesErrors.ContainsKey(name))
            {
                error = propertiesErrors[name];
                return true;
            }

            error = null;
            return false;
        }

        /// <summary>
        /// Null until the first non-empty error; every member checks for null before use.
        /// </summary>
        private Dictionary<string, string> propertiesErrors;

    }
}
