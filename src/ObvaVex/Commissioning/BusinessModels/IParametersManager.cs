using System;
using System.Collections.Generic;

namespace ObvaVex.Commissioning.BusinessModels
{
    /// <summary>
    /// Represents a set of parameters: a workspace, a profile or a configuration.
    /// </summary>
    public interface IParametersManager
    {
        /// <summary>
        /// Occurs when parameters are added or removed.
        /// </summary>
        event EventHandler ParametersChanged;

        /// <summary>
        /// Gets the parameters.
        /// </summary>
        IEnumerable<Parameter> Parameters { get; }
    }
}
