using System;
using System.Collections.Generic;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;

namespace ObvaVex.Commissioning.WebServices.Atvise.Services
{
    /// <summary>
    /// Keeps the stack of the atvise displays opened by the web content and the url it is served from.
    /// </summary>
    public class AtviseManager
    {
        private const string DISPLAY_QUERY_KEY = "display=";

        private readonly Stack<string> displaysStack = new Stack<string>();

        public IEnumerable<string> DisplaysCodesOnStack => displaysStack;

        public event EventHandler<OpenDisplayRequest> OpenDisplayRequested;
        public void NotifyOpenDisplayRequested(OpenDisplayRequest request) => OpenDisplayRequested?.Invoke(this, request);

        /// <summary>
        /// Gets the url of the web content served by the <see cref="LocalServersManager"/>.
        /// </summary>
        /// <param name="displayCode">The display to open; null for the start display.</param>
        public string GetWebContentUrl(string displayCode)
        {
            var url = new Uri(LocalServersManager.GetBaseUri(), Constants.INDEX_FILE_NAME).ToString();
            if (string.IsNullOrEmpty(displayCode))
            {
                return url;
            }

            return url + Constants.BASE_URL_SEPARATOR + DISPLAY_QUERY_KEY + Uri.EscapeDataString(displayCode);
        }

        public void Clear()
        {
            displaysStack.Clear();
        }

        public void AddDisplayToStack(string displayCode)
        {
            displaysStack.Push(displayCode);
        }

        /// <summary>
        /// Removes the last display from the stack.
        /// </summary>
        /// <returns>The removed display; null when the stack is empty.</returns>
        public string RemoveAndGetLastStackDisplay()
        {
            return displaysStack.Count > 0 ? displaysStack.Pop() : null;
        }
    }
}
