/*
 * Carries a properties object and a flag saying whether it should be activated, as a message
 * payload whose values stay settable after construction.
 */
namespace ObvaVex.Components.Messages
{
    public class PropertiesMessage
    {
        #region Properties

        /// <summary>
        /// Gets or sets the properties.
        /// </summary>
        /// <value>The properties.</value>
        public object Properties { get; set; }

        /// <summary>
        /// Gets or sets if the properties should be activated.
        /// </summary>
        /// <value>The activation flag.</value>
        public bool Activate { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="properties">The <see cref="Properties"/> instance.</param>
        /// <param name="activate">The <see cref="Activate"/> value.</param>
        public PropertiesMessage(object properties = null, bool activate = false)
        {
            // Both arguments are optional, so new PropertiesMessage() carries a null Properties
            // with Activate false.
            this.Properties = properties;
            this.Activate = activate;
        }

        #endregion
    }
}
