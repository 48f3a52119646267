/*
 * The phone stand-in's screen: the page on show printed as text, and the touches a user makes on it, found by the
 * text the user reads (buttons, menu, toolbar and list items, picker items, entries by label or placeholder, switches),
 * with the spaces at both ends trimmed. A list's rows are its cells (ListView) or its items' views made from its
 * item template, as a renderer makes them (CollectionView).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ObvaVex.Commissioning.Mobile.UI.CustomControls;
using Xamarin.Forms;

namespace Phone
{
    internal static class Screen
    {
        /// <summary>
        /// The page on show: the top popup, else the detail's current page, else the main page
        /// </summary>
        public static Page Current()
        {
            Page main = Application.Current?.MainPage;
            if (main == null)
                return null;
            if (main.Navigation.ModalStack.Count > 0)
                return main.Navigation.ModalStack.Last();
            Page page = (main as MasterDetailPage)?.Detail ?? main;
            if (page.Navigation.ModalStack.Count > 0)
                return page.Navigation.ModalStack.Last();
            return (page as NavigationPage)?.CurrentPage ?? page;
        }

        /// <summary>
        /// The address of the web view on show, if any
        /// </summary>
        public static string WebAddress()
        {
            Page page = Current();
            return page == null ? null : All(page).Where(Shown).OfType<CustomWebView>().Select(view => view.Uri).FirstOrDefault(uri => uri != null);
        }

        /// <summary>
        /// The web views of the app's pages, shown or under others
        /// </summary>
        public static List<CustomWebView> WebViews()
        {
            Page main = Application.Current?.MainPage;
            return main == null ? new List<CustomWebView>() : new[] { main }.Concat(main.Navigation.ModalStack).SelectMany(All).OfType<CustomWebView>().ToList();
        }

        private static IEnumerable<Element> All(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(All));

        private static bool Shown(Element element) => !(element is VisualElement visual) || visual.IsVisible;

        private static bool Same(string shown, string text) => shown?.Trim() == text;

        /// <summary>
        /// What a label shows: its spans when its text is formatted
        /// </summary>
        private static string LabelText(Label label) => label.FormattedText?.ToString() ?? label.Text;

        /// <summary>
        /// A row of a list: the text of its labels (the first is its title), its view (none for a text cell) and what a tap on the row itself does
        /// </summary>
        private class Row
        {
            public string Text;
            public View View;
            public Action Select;
            public string Title;
            public bool InGroup;

            public IEnumerable<Button> Buttons => View == null ? Enumerable.Empty<Button>() : All(View).Where(Shown).OfType<Button>();

            public IEnumerable<Element> Toggles => View == null ? Enumerable.Empty<Element>() : All(View).Where(Shown).Where(e => e is Switch || e is CheckBox);
        }

        private static string ToggleText(Element toggle) => toggle is Switch s ? (s.IsToggled ? "(on)" : "(off)") : ((CheckBox)toggle).IsChecked ? "[x]" : "[ ]";

        public static string Print()
        {
            Page page = Current();
            if (page == null)
                return "(no page)";

            var text = new StringBuilder();
            text.AppendLine($"=== {page.Title}");
            if (Application.Current.MainPage is MasterDetailPage master && page != master)
                text.AppendLine("menu: " + string.Join(" | ", Rows(master.Master).Select(row => row.Text)));
            if (page.ToolbarItems.Count > 0)
                text.AppendLine("toolbar: " + string.Join(" | ", page.ToolbarItems.Select(item => item.Text)));
            foreach (Element element in All(page).Where(Shown))
            {
                switch (element)
                {
                    case Label label when !string.IsNullOrEmpty(LabelText(label)):
                        text.AppendLine(LabelText(label));
                        break;
                    case Entry entry:
                        text.AppendLine($"[{entry.Placeholder}: {(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}]");
                        break;
                    case Button button:
                        text.AppendLine($"<{button.Text}>");
                        break;
                    case Switch toggle:
                        text.AppendLine(ToggleText(toggle));
                        break;
                    case CheckBox box:
                        text.Append(ToggleText(box) + " ");
                        break;
                    case RadioButton radio:
                        text.AppendLine($"({(radio.IsChecked ? "o" : " ")}) {radio.Content}");
                        break;
                    case WebView web:
                        text.AppendLine($"web: {(web.Source as UrlWebViewSource)?.Url}");
                        break;
                    case Picker picker:
                        text.AppendLine("picker: " + string.Join(" | ", picker.Items.Select((item, index) => index == picker.SelectedIndex ? $"({item})" : item)));
                        break;
                    case View list when list is ListView || list is CollectionView:
                        foreach (Row row in Rows(list))
                            text.AppendLine($"{(row.InGroup ? "  " : "")}- {row.Text}" + string.Concat(row.Buttons.Select(b => $" <{b.Text}>")) + string.Concat(row.Toggles.Select(t => " " + ToggleText(t))));
                        break;
                    case CustomWebView view when view.Uri != null:
                        text.AppendLine($"web: {view.Uri}");
                        break;
                }
            }
            return text.ToString();
        }

        private static List<Row> Rows(Element root) => All(root).Where(Shown).OfType<View>().SelectMany(Rows).ToList();

        private static IEnumerable<Row> Rows(View list)
        {
            if (list is ListView listView)
            {
                var cells = ((ITemplatedItemsView<Cell>)listView).TemplatedItems;
                Row RowOf(Cell cell, Action select, bool inGroup)
                {
                    View view = (cell as ViewCell)?.View;
                    string text = cell is TextCell textCell ? textCell.Text : view == null ? cell.BindingContext?.ToString() : ViewText(view);
                    return new Row { Text = text?.Trim(), Title = view == null ? text?.Trim() : Title(view), View = view, Select = select, InGroup = inGroup };
                }
                // a grouped list: each group's header, then its items
                return Enumerable.Range(0, cells.Count).SelectMany(index =>
                {
                    var rows = new List<Row> { RowOf(cells[index], () => listView.NotifyRowTapped(index, cells[index]), false) };
                    if (listView.IsGroupingEnabled)
                    {
                        var group = cells.GetGroup(index);
                        rows.AddRange(Enumerable.Range(0, group.Count).Select(item => RowOf(group[item], () => listView.NotifyRowTapped(index, item, group[item]), true)));
                    }
                    return rows;
                }).ToList();
            }
            if (list is CollectionView collection)
            {
                return (collection.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>()).Select(item =>
                {
                    DataTemplate template = collection.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, collection) : collection.ItemTemplate;
                    View view = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                    view.BindingContext = item;
                    view.Parent = collection;
                    return new Row { Text = ViewText(view), Title = Title(view), View = view, Select = () => { if (collection.SelectionMode != SelectionMode.None) collection.SelectedItem = item; } };
                }).ToList();
            }
            return Enumerable.Empty<Row>();
        }

        /// <summary>
        /// The texts of the labels shown in a view, trimmed, the empty ones left out
        /// </summary>
        private static IEnumerable<string> LabelTexts(View view) =>
            All(view).Where(Shown).OfType<Label>().Select(label => LabelText(label)?.Trim()).Where(t => !string.IsNullOrEmpty(t));

        private static string ViewText(View view) => string.Join(" ", LabelTexts(view));

        private static string Title(View view) => LabelTexts(view).FirstOrDefault();

        /// <summary>
        /// A finger on a row: a tap gesture of the row's view takes it, else the list's own row tap (or selection)
        /// </summary>
        private static void TapRow(Row row)
        {
            View tappable = row.View == null ? null : All(row.View).OfType<View>().FirstOrDefault(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any());
            if (tappable != null)
                tappable.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(tappable);
            else
                row.Select();
        }

        /// <summary>
        /// Taps what shows the text: a button, a toolbar item, a list or menu item, or a tappable label
        /// </summary>
        public static bool Tap(string text)
        {
            Page page = Current();
            if (page == null)
                return false;
            ToolbarItem tool = page.ToolbarItems.FirstOrDefault(item => Same(item.Text, text));
            if (tool != null)
            {
                ((IMenuItemController)tool).Activate();
                return true;
            }
            RadioButton radio = All(page).Where(Shown).OfType<RadioButton>().FirstOrDefault(r => Same(r.Content as string, text));
            if (radio != null)
            {
                radio.IsChecked = true;
                return true;
            }
            Button button = All(page).Where(Shown).OfType<Button>().FirstOrDefault(b => Same(b.Text, text));
            if (button != null)
            {
                ((IButtonController)button).SendClicked();
                return true;
            }
            Picker picker = All(page).Where(Shown).OfType<Picker>().FirstOrDefault(p => p.IsEnabled && p.Items.Any(item => Same(item, text)));
            if (picker != null)
            {
                picker.SelectedIndex = picker.Items.ToList().FindIndex(item => Same(item, text));
                return true;
            }
            List<Row> rows = Rows(page);
            if (Application.Current.MainPage is MasterDetailPage master && page != master)
                rows.AddRange(Rows(master.Master));
            Row match = rows.FirstOrDefault(r => r.Text == text) ?? rows.FirstOrDefault(r => r.Title == text);
            if (match != null)
            {
                TapRow(match);
                return true;
            }
            foreach (Row row in rows)
            {
                // a button inside a row: by its text (the first row's), or by the row's text and its own as printed
                Button inRow = row.Buttons.FirstOrDefault(b => Same(b.Text, text) || $"{row.Text} <{b.Text?.Trim()}>" == text);
                if (inRow != null)
                {
                    ((IButtonController)inRow).SendClicked();
                    return true;
                }
            }
            View tappable = All(page).Where(Shown).OfType<View>().FirstOrDefault(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any() && All(v).OfType<Label>().Any(l => Same(LabelText(l), text)));
            if (tappable != null)
            {
                tappable.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(tappable);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Types into the entry whose placeholder, or the label just before it, shows the text
        /// </summary>
        public static bool Type(string label, string value)
        {
            Page page = Current();
            if (page == null)
                return false;
            List<Element> shown = All(page).Where(Shown).ToList();
            Entry entry = shown.OfType<Entry>().FirstOrDefault(e => Same(e.Placeholder, label))
                ?? shown.SkipWhile(e => !(e is Label l && Same(LabelText(l), label))).OfType<Entry>().FirstOrDefault();
            if (entry == null)
                return false;
            entry.Text = value;
            entry.SendCompleted();
            return true;
        }

        /// <summary>
        /// Toggles the switch that follows the label showing the text, or the check box beside it, else the one of the list row
        /// that a label of shows the text
        /// </summary>
        public static bool Toggle(string label)
        {
            Page page = Current();
            if (page == null)
                return false;
            List<Element> shown = All(page).Where(Shown).ToList();
            Element toggle = shown.OfType<Label>().Where(l => Same(LabelText(l), label)).Select(l => (l.Parent as Layout<View>)?.Children.OfType<CheckBox>().FirstOrDefault()).FirstOrDefault(b => b != null)
                ?? (Element)shown.SkipWhile(e => !(e is Label l && Same(LabelText(l), label))).OfType<Switch>().FirstOrDefault()
                ?? Rows(page).Where(row => row.View != null && LabelTexts(row.View).Contains(label)).SelectMany(row => row.Toggles).FirstOrDefault();
            if (toggle is Switch s)
                s.IsToggled = !s.IsToggled;
            else if (toggle is CheckBox box)
                box.IsChecked = !box.IsChecked;
            return toggle != null;
        }
    }
}
