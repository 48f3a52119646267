using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ObvaVex.Commissioning.Mobile.UI.Services
{
    /// <summary>
    /// Shows a context menu of named actions on a view; the one picked runs with the context
    /// </summary>
    public interface IContextMenuService
    {
        void ShowContextMenu<T>(T context, View viewRoot, Dictionary<string, Action<T>> menuItems);
    }
}
