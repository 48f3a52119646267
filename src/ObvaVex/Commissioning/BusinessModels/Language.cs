/*
 * Holds the texts of one language keyed by name, ignoring case, and reports changes. Instances
 * come only from Parse, which keeps the given LanguageValue objects, and Save turns them back into
 * a LanguageData sorted by name. SetValue and RemoveValue raise ValueChanged and then OnModified
 * only when a text is really added, changed or removed.
 */
using ObvaVex.Components.Entities;
using ObvaVex.Targeting;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObvaVex.Commissioning.BusinessModels
{
    public class Language : NotificableEntity
    {
        public EventHandler<LanguageValue> ValueChanged;

        #region members
        private string name;

        private Dictionary<string, LanguageValue> values = new Dictionary<string, LanguageValue>(StringComparer.OrdinalIgnoreCase);

        #endregion


        /// <summary>
        /// Subscribers are notified before the entity is marked modified.
        /// </summary>
        private void OnValueChanged(LanguageValue value)
        {
            ValueChanged?.Invoke(this, value);
            OnModified();
        }

        #region properties

        public string Name
        {
            get { return name; }
            set { SetPropertyModified(ref name, value); }
        }

        public IEnumerable<LanguageValue> Values
        {
            get { return values.Values; }
        }


        /// <summary>
        /// A null or empty name means the default language
        /// </summary>
        public bool IsDefault
        {
            get { return string.IsNullOrEmpty(Name); }
        }

        #endregion


        private Language()
        {
        }

        public string GetValue(string name)
        {
            LanguageValue val;
            if (values.TryGetValue(name, out val))
            {
                return val.Text;
            }
            return null;

        }


        public void RemoveValue(string name)
        {
            if (values.ContainsKey(name))
            {
                values.Remove(name);
                // The event carries a new value with empty text, which tells subscribers the name
                // was removed.
                OnValueChanged(new LanguageValue(name, string.Empty));
            }
        }

        /// <summary>
        /// Null or empty text means removal; setting the same text again raises nothing.
        /// </summary>
        public void SetValue(string name, string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                RemoveValue(name);
                return;
            }

            LanguageValue val;
            if (values.TryGetValue(name, out val))
            {
                if (val.Text != text)
                {
                    // The stored object is the one passed to Parse, so the change is visible
                    // through any other reference to it.
                    val.Text = text;
                    OnValueChanged(val);
                }
            }
            else
            {
                val = new LanguageValue(name, text);
                values.Add(name, val);
                OnValueChanged(val);
            }
        }


        public LanguageData Save()
        {
            return new LanguageData
            {
                Name = this.Name,
                Values = this.Values.OrderBy(i => i.Name).ToArray()
            };
        }

        /// <summary>
        /// Returns null if two values share a name when case is ignored, for example Start and
        /// START. A null Values array throws at the foreach.
        /// </summary>
        public static Language Parse(LanguageData data)
        {
            Language lang = new Language();
            lang.Name = data.Name;
            foreach (LanguageValue item in data.Values)
            {
                if (lang.values.ContainsKey(item.Name))
                {
                    return null;
                }

                lang.values.Add(item.Name, item);
            }
            return lang;
        }
    }
}
