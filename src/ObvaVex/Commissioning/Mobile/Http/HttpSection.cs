using System;
using ObvaVex.Components.Entities;

namespace ObvaVex.Commissioning.Mobile.Http
{
    /// <summary>
    /// A value read from or written to a controller over HTTP, identified by its name.
    /// </summary>
    public class HttpSection : NotificableEntity
    {
        private Object value;

        /// <summary>
        /// Gets or sets the value; a change raises PropertyChanged.
        /// </summary>
        public Object Value
        {
            get
            {
                return value;
            }
            set
            {
                SetProperty(ref this.value, value);
            }
        }

        /// <summary>
        /// Gets the name the value is read and written by.
        /// </summary>
        public string Name { get; }

        public HttpSection(string name)
        {
            this.Name = name;
        }
    }
}
