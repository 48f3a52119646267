/*
 * Holds a name and a value as a NotificableEntity. Both setters pass their backing field by ref to
 * the inherited SetProperty, and the constructor sets Name through that same setter, so Value
 * stays null until it is assigned.
 */
using System;
using ObvaVex.Components.Entities;

namespace ObvaVex.Commissioning.Mobile.Welsalia
{
    public class WelsaliaSection : NotificableEntity
    {
        private Object value;
        private string name;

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

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                SetProperty(ref this.name, value);
            }
        }

        public WelsaliaSection(string name)
        {
            this.Name = name;
        }
    }
}
