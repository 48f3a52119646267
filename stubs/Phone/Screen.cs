/*
 * The phone stand-in's screen: the page on show printed as text, and the touches a user makes on it, found by the
 * text the user reads (buttons, menu, toolbar and list items, entries by label or placeholder, switches).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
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

        private static IEnumerable<Element> All(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(All));

        private static bool Shown(Element element) => !(element is VisualElement visual) || visual.IsVisible;

        public static string Print()
        {
            Page page = Current();
            if (page == null)
                return "(no page)";

            var text = new StringBuilder();
            text.AppendLine($"=== {page.Title}");
            if (Application.Current.MainPage is MasterDetailPage master && page != master)
                text.AppendLine("menu: " + string.Join(" | ", Cells(master.Master).Select(CellText)));
            if (page.ToolbarItems.Count > 0)
                text.AppendLine("toolbar: " + string.Join(" | ", page.ToolbarItems.Select(item => item.Text)));
            foreach (Element element in All(page).Where(Shown))
            {
                switch (element)
                {
                    case Label label when !string.IsNullOrEmpty(label.Text):
                        text.AppendLine(label.Text);
                        break;
                    case Entry entry:
                        text.AppendLine($"[{entry.Placeholder}: {(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}]");
                        break;
                    case Button button:
                        text.AppendLine($"<{button.Text}>");
                        break;
                    case Switch toggle:
                        text.AppendLine($"({(toggle.IsToggled ? "on" : "off")})");
                        break;
                    case CheckBox box:
                        text.Append(box.IsChecked ? "[x] " : "[ ] ");
                        break;
                    case RadioButton radio:
                        text.AppendLine($"({(radio.IsChecked ? "o" : " ")}) {radio.Content}");
                        break;
                    case WebView web:
                        text.AppendLine($"web: {(web.Source as UrlWebViewSource)?.Url}");
                        break;
                    case ListView list:
                        foreach (Cell cell in Cells(list).ToList())
                            text.AppendLine($"- {CellText(cell)}");
                        break;
                    case View view when view.GetType().GetProperty("Uri")?.GetValue(view) is string uri:
                        text.AppendLine($"web: {uri}");
                        break;
                }
            }
            return text.ToString();
        }

        private static IEnumerable<Cell> Cells(Element root) => All(root).OfType<ListView>().SelectMany(Cells);

        private static IEnumerable<Cell> Cells(ListView list)
        {
            var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            return Enumerable.Range(0, cells.Count).Select(index => cells[index]);
        }

        private static string CellText(Cell cell)
        {
            if (cell is TextCell textCell)
                return textCell.Text;
            View view = (cell as ViewCell)?.View;
            return view == null ? cell.BindingContext?.ToString() : string.Join(" ", All(view).OfType<Label>().Select(label => label.Text).Where(t => !string.IsNullOrEmpty(t)));
        }

        /// <summary>
        /// Taps what shows the text: a button, a toolbar item, a list or menu item, or a tappable label
        /// </summary>
        public static bool Tap(string text)
        {
            Page page = Current();
            ToolbarItem tool = page.ToolbarItems.FirstOrDefault(item => item.Text == text);
            if (tool != null)
            {
                ((IMenuItemController)tool).Activate();
                return true;
            }
            RadioButton radio = All(page).Where(Shown).OfType<RadioButton>().FirstOrDefault(r => r.Content as string == text);
            if (radio != null)
            {
                radio.IsChecked = true;
                return true;
            }
            Button button = All(page).Where(Shown).OfType<Button>().FirstOrDefault(b => b.Text == text);
            if (button != null)
            {
                ((IButtonController)button).SendClicked();
                return true;
            }
            Element root = Application.Current.MainPage is MasterDetailPage master ? (Element)master : page;
            foreach (ListView list in All(page).Concat(root == page ? new Element[0] : All(((MasterDetailPage)root).Master)).OfType<ListView>())
            {
                var cells = Cells(list).ToList();
                int index = cells.FindIndex(cell => CellText(cell) == text);
                if (index >= 0)
                {
                    list.NotifyRowTapped(index, cells[index]);
                    return true;
                }
            }
            View tappable = All(page).Where(Shown).OfType<View>().FirstOrDefault(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any() && All(v).OfType<Label>().Any(l => l.Text == text));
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
            List<Element> shown = All(Current()).Where(Shown).ToList();
            Entry entry = shown.OfType<Entry>().FirstOrDefault(e => e.Placeholder == label)
                ?? shown.SkipWhile(e => !(e is Label l && l.Text == label)).OfType<Entry>().FirstOrDefault();
            if (entry == null)
                return false;
            entry.Text = value;
            entry.SendCompleted();
            return true;
        }

        /// <summary>
        /// Toggles the switch that follows the label showing the text, or the check box beside it
        /// </summary>
        public static bool Toggle(string label)
        {
            List<Element> shown = All(Current()).Where(Shown).ToList();
            CheckBox box = shown.OfType<Label>().Where(l => l.Text == label).Select(l => (l.Parent as Layout<View>)?.Children.OfType<CheckBox>().FirstOrDefault()).FirstOrDefault(b => b != null);
            if (box != null)
            {
                box.IsChecked = !box.IsChecked;
                return true;
            }
            Switch toggle = shown.SkipWhile(e => !(e is Label l && l.Text == label)).OfType<Switch>().FirstOrDefault();
            if (toggle == null)
                return false;
            toggle.IsToggled = !toggle.IsToggled;
            return true;
        }
    }
}
