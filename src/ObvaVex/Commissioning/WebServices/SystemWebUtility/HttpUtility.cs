using System;
using System.Linq;
using System.Text;

namespace ObvaVex.Commissioning.WebServices.SystemWebUtility
{
    public sealed class HttpUtility
    {
        public static HttpValueCollection ParseQueryString(string query)
        {
            if (query == null)
            {
                throw new ArgumentNullException("query");
            }
            if ((query.Length > 0) && (query[0] == '?'))
            {
                query = query.Substring(1);
            }
            return new HttpValueCollection(query, true);
        }
    }

    public sealed class HttpValue
    {
        public HttpValue() { }
        public HttpValue(string key, string value)
        {
            this.Key = key;
            this.Value = value;
        }

        public string Key { get; set; }
        public string Value { get; set; }
    }

    public class HttpValueCollection : System.Collections.ObjectModel.Collection<HttpValue>
    {
        ///<summary>
        /// Creates an empty HttpValueCollection
        ///</summary>
        public HttpValueCollection() { }

        ///<summary>
        /// Creates a HttpValueCollection and fills it with parameters from a URI query
        ///</summary>
        ///<param name="query">A string that represents the query to be parsed</param>
        public HttpValueCollection(string query)
          : this(query, true) { }

        ///<summary>
        /// Creates a HttpValueCollection and fills it with parameters from a URI query
        ///</summary>
        ///<param name="query">A string that represents the query to be parsed</param>
        ///<param name="urlencoded">A boolean indicating whether the passed string is already URI encoded</param>
        public HttpValueCollection(string query, bool urlencoded)
        {
            if (!string.IsNullOrEmpty(query))
                this.FillFromString(query, urlencoded);
        }

        ///<summary>
        /// Gets the value of the first URL parameter contained in the HttpValueCollection
        ///</summary>
        ///<param name="key">Name of the parameter</param>
        ///<returns>The value of the parameter</returns>
        public string this[string key]
        {
            get
            {
                return this.First(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase)).Value;
            }
            set
            {
                this.First(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase)).Value = value;
            }
        }

        ///<summary>
        /// Add a key-value pair to the collection
        ///</summary>
        ///<param name="key">Key of the pair to add</param>
        ///<param name="value">Value of the pair to add</param>
        public void Add(string key, string value)
        {
            base.Add(new HttpValue(key, value));
        }

        ///<summary>
        /// Checks whether the key collection contains a specified parameter
        ///</summary>
        ///<param name="key">Name of the parameter</param>
        ///<returns>A boolean value indicating whether a parameter exists</returns>
        public bool ContainsKey(string key)
        {
            return this.Any(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase));
        }

        ///<summary>
        /// Gets an array of all values for the specified key
        ///</summary>
        ///<param name="key">Name of the parameter</param>
        ///<returns>An array of type String</returns>
        public string[] GetValues(string key)
        {
            return (from x in this where string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase) select x.Value).ToArray();
        }
        ///<summary>
        /// Gets the value from the specified key
        ///</summary>
        ///<param name="key">Name of the parameter</param>
        ///<returns>The value of the specified key</returns>
        public string Get(string key)
        {
            return this.FirstOrDefault(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase))?.Value;
        }

        ///<summary>
        /// Removes an element from the collection
        ///</summary>
        ///<param name="key">Key of the parameter to remove</param>
        public void Remove(string key)
        {
            foreach (var item in (from x in this where string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase) select x).ToList())
            {
                this.Remove(item);
            }
        }

        ///<summary>
        /// Returns a urlencoded string of all parameters and values
        ///</summary>
        ///<returns>A urlencoded string</returns>
        public override string ToString()
        {
            return ToString(true);
        }

        ///<summary>
        /// Returns a string of all parameters and values
        ///</summary>
        ///<param name="urlencoded">Sets whether to return a urlencoded string or not</param>
        ///<returns>Either a urlencoded or plain string</returns>
        public virtual string ToString(bool urlencoded)
        {
            return ToString(urlencoded, null);
        }

        ///<summary>
        /// Returns a string of all parameters and values
        ///</summary>
        ///<param name="urlencoded">Sets whether to return a urlencoded string or not</param>
        ///<param name="excludeKeys">An IDictionary containing keys to exclude</param>
        ///<returns>Either a urlencoded or plain string</returns>
        public virtual string ToString(bool urlencoded, System.Collections.IDictionary excludeKeys)
        {
            if (this.Count == 0)
            {
                return string.Empty;
            }
            var stringBuilder = new StringBuilder();
            foreach (var pair in this)
            {
                var key = pair.Key;
                if ((excludeKeys != null) && excludeKeys.Contains(key))
                {
                    continue;
                }
                var value = pair.Value;
                if (urlencoded)
                {
                    key = key != null ? Uri.EscapeDataString(key) : null;
                }
                if (stringBuilder.Length > 0)
                {
                    stringBuilder.Append('&');
                }
                stringBuilder.Append(key != null ? (key + "=") : string.Empty);
                if (value != null && value.Length > 0)
                {
                    if (urlencoded)
                    {
                        value = Uri.EscapeDataString(value);
                    }
                    stringBuilder.Append(value);
                }
            }
            return stringBuilder.ToString();
        }

        private void FillFromString(string query, bool urlencoded)
        {
            int length = (query != null) ? query.Length : 0;
            for (int i = 0; i < length; i++)
            {
                int startIndex = i;
                int separatorIndex = -1;
                while (i < length)
                {
                    char ch = query[i];
                    if (ch == '=')
                    {
                        if (separatorIndex < 0)
                        {
                            separatorIndex = i;
                        }
                    }
                    else if (ch == '&')
                    {
                        break;
                    }
                    i++;
                }
                string key = null;
                string value = null;
                if (separatorIndex >= 0)
                {
                    key = query.Substring(startIndex, separatorIndex - startIndex);
                    value = query.Substring(separatorIndex + 1, (i - separatorIndex) - 1);
                }
                else
                {
                    value = query.Substring(startIndex, i - startIndex);
                }
                if (urlencoded)
                {
                    this.Add(key != null ? Uri.UnescapeDataString(key) : null, Uri.UnescapeDataString(value));
                }
                else
                {
                    this.Add(key, value);
                }
                if ((i == (length - 1)) && (query[i] == '&'))
                {
                    this.Add(null, string.Empty);
                }
            }
        }
    }
}
