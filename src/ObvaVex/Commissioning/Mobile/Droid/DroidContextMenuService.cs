/*
 * Shows a native Android popup menu anchored at the end edge of a Xamarin.Forms view, with one
 * entry per dictionary key, and runs the matching action with the caller's context when an entry
 * is picked. Two instance flags guard it: one popup at a time and one selection per popup. Both
 * are reset when the popup is dismissed.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using ObvaVex.Commissioning.Mobile.UI.Services;
using Xamarin.Forms.Platform.Android;
using App = Android.App.Application;
using View = Xamarin.Forms.View;

namespace ObvaVex.Commissioning.Mobile.Droid
{
    public class DroidContextMenuService : IContextMenuService
    {
        /// <summary>
        /// True from the moment a popup is requested until its dismiss event fires; requests made
        /// meanwhile are ignored.
        /// </summary>
        bool isShowing = false;
        bool optionSelected = false;

        public void ShowContextMenu<T>(T context, View viewRoot, Dictionary<string, Action<T>> menuItems)
        {
            if (isShowing)
            {
                return;// already a popup is showing
            }
            isShowing = true;

            // Wrapping the application context applies the context menu style to the popup.
            var wrapper = new ContextThemeWrapper(App.Context, Resource.Style.ContextMenuStyle);

            PopupMenu popup = null;
            // From API 22 the constructor also takes a style attribute, so the overflow menu style
            // is applied there; older releases get the plain three-argument form.
            if ((int)Build.VERSION.SdkInt >= 22)
            {
                popup = new PopupMenu(wrapper, Platform.GetRenderer(viewRoot).View, GravityFlags.End, Resource.Attribute.actionOverflowMenuStyle, 0);
            }
            else
            {
                popup = new PopupMenu(wrapper, Platform.GetRenderer(viewRoot).View, GravityFlags.End);
            }

            foreach (var item in menuItems)
            {
                popup.Menu.Add(item.Key);
            }

            popup.MenuItemClick += (sender, e) =>
            {
                // Further clicks before dismissal are dropped, so one popup runs at most one
                // action.
                if (optionSelected)
                {
                    return;
                }

                optionSelected = true;
                // The action is found by the entry's displayed title, so the dictionary keys
                // double as the visible labels.
                var key = e.Item.TitleFormatted.ToString();
                if (menuItems.ContainsKey(key))
                {
                    menuItems[key].Invoke(context);
                }
            };

            popup.DismissEvent += (sender, e) =>
            {
                isShowing = false;
                optionSelected = false;
            };

            popup.Show();
        }
    }
}
