using System;
using System.Collections.Generic;
using System.Linq;
using ObvaVex.Components.Entities;
using ObvaVex.Targeting;

namespace ObvaVex.Commissioning.BusinessModels
{
    /// <summary>
    /// Base of the sets of parameters, kept in the order they are added and looked up by name.
    /// </summary>
    /// <typeparam name="T">Type of the parameters.</typeparam>
    public abstract class ParametersManager<T> : NotificableEntity, IParametersManager where T : Parameter
    {
        #region Fields
        private readonly List<T> parameters = new List<T>();

        private readonly Dictionary<string, T> parametersByName = new Dictionary<string, T>(StringComparer.OrdinalIgnoreCase);
        #endregion

        #region Events
        /// <summary>
        /// Occurs when parameters are added or removed.
        /// </summary>
        public event EventHandler ParametersChanged;
        #endregion

        #region Properties
        /// <summary>
        /// Gets the parameters.
        /// </summary>
        public IEnumerable<T> Parameters => parameters;

        /// <inheritdoc />
        IEnumerable<Parameter> IParametersManager.Parameters => parameters;
        #endregion

        #region Methods
        /// <summary>
        /// Adds a parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns><see langword="true"/> if the parameter is added; <see langword="false"/> if there is already a parameter with its name.</returns>
        public virtual bool AddParameter(T parameter)
        {
            if (parameter?.Name == null || parametersByName.ContainsKey(parameter.Name))
                return false;

            parametersByName.Add(parameter.Name, parameter);
            parameters.Add(parameter);
            OnParametersChanged();
            OnModified();
            return true;
        }

        /// <summary>
        /// Gets a parameter by name.
        /// </summary>
        /// <param name="name">The parameter name.</param>
        /// <returns>The parameter; <see langword="null"/> if there is none with that name.</returns>
        public T GetParameter(string name)
        {
            TryGetParameter(name, out T parameter);
            return parameter;
        }

        /// <summary>
        /// Gets a parameter by name.
        /// </summary>
        /// <param name="name">The parameter name.</param>
        /// <param name="parameter">The parameter; <see langword="null"/> if there is none with that name.</param>
        /// <returns><see langword="true"/> if the parameter is found.</returns>
        public bool TryGetParameter(string name, out T parameter)
        {
            parameter = null;
            return name != null && parametersByName.TryGetValue(name, out parameter);
        }

        /// <summary>
        /// Gets the first parameter with the given attribute.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        public T GetParameterWithAttribute(ParameterAttributes attribute)
        {
            return GetParametersWithAttribute(attribute).FirstOrDefault();
        }

        /// <summary>
        /// Gets the first parameter with the given legacy attribute.
        /// </summary>
        /// <param name="attribute">The legacy attribute.</param>
        public T GetParameterWithAttribute(LegacyParameterAttributes attribute)
        {
            return parameters.FirstOrDefault(item => item.LegacyAttributes.Contains(attribute));
        }

        /// <summary>
        /// Gets the parameters with the given attribute.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        public IEnumerable<T> GetParametersWithAttribute(ParameterAttributes attribute)
        {
            return parameters.Where(item => item.HasAttribute(attribute));
        }

        /// <summary>
        /// Gets the parameters whose data kind matches the given one.
        /// </summary>
        /// <param name="dataKind">The data kind, or a combination of data kinds.</param>
        public IEnumerable<T> GetParametersByDataKind(DataKind dataKind)
        {
            return parameters.Where(item => item.DataKind.MatchWith(dataKind));
        }

        /// <summary>
        /// Removes a parameter by name.
        /// </summary>
        /// <param name="name">The parameter name.</param>
        /// <returns><see langword="true"/> if the parameter is removed.</returns>
        public bool RemoveParameter(string name)
        {
            if (!TryGetParameter(name, out T parameter))
                return false;

            parametersByName.Remove(name);
            parameters.Remove(parameter);
            OnParametersChanged();
            OnModified();
            return true;
        }

        /// <summary>
        /// Removes all the parameters.
        /// </summary>
        public void ClearParameters()
        {
            parametersByName.Clear();
            parameters.Clear();
            OnParametersChanged();
        }

        /// <summary>
        /// Notifies that a property of a parameter of the set has been modified.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public void OnParameterModified(T parameter)
        {
            OnModified();
        }

        /// <summary>
        /// Raises the <see cref="ParametersChanged"/> event.
        /// </summary>
        protected virtual void OnParametersChanged()
        {
            ParametersChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion
    }
}
