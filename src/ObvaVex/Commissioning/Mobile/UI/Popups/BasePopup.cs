/*
 * Base of the popups the popup service shows: a modal page over the app's main page, bound to a dialog view model,
 * with helpers that add the plain labels, entries and buttons the popups are made of.
 */
using System;
using System.Linq;
using System.Threading;
using ObvaVex.Components.Services;
using Xamarin.Forms;

namespace ObvaVex.Commissioning.Mobile.UI.Popups
{
    public abstract class BasePopup : ContentPage
    {
        /// <summary>
        /// The popup's controls, top to bottom
        /// </summary>
        protected StackLayout Body { get; } = new StackLayout { Padding = 20, Spacing = 10 };

        protected BasePopup(object viewModel)
        {
            BindingContext = viewModel;
            BackgroundColor = (Color)Application.Current.Resources["PagesBackgroundColor"];
            Content = new ScrollView { Content = Body };
        }

        /// <summary>
        /// Pushes the popup modally on the main page (on the main thread)
        /// </summary>
        public void Show()
        {
            Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.Navigation.PushModalAsync(this));
        }

        /// <summary>
        /// Pops the popup if it is the top modal page, then releases who waits on the handle (on the main thread)
        /// </summary>
        public void Close(EventWaitHandle handle = null)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var navigation = Application.Current.MainPage.Navigation;
                if (navigation.ModalStack.LastOrDefault() == this)
                    navigation.PopModalAsync();
                handle?.Set();
            });
        }

        /// <summary>
        /// The popup is closed by its buttons only
        /// </summary>
        protected override bool OnBackButtonPressed() => true;

        protected Label AddLabel(string textPath, string visiblePath = null, bool bold = false)
        {
            var label = new Label
            {
                FontFamily = (string)Application.Current.Resources[bold ? "RobotoBold" : "Roboto"],
                TextColor = (Color)Application.Current.Resources[bold ? "AccentColor" : "LabelColor2"]
            };
            label.SetBinding(Label.TextProperty, textPath);
            if (visiblePath != null)
                label.SetBinding(IsVisibleProperty, visiblePath);
            Body.Children.Add(label);
            return label;
        }

        protected Entry AddEntry(string textPath, Keyboard keyboard = null, bool isPassword = false)
        {
            var entry = new Entry { Keyboard = keyboard ?? Keyboard.Default, IsPassword = isPassword };
            entry.SetBinding(Entry.TextProperty, textPath, BindingMode.TwoWay);
            Body.Children.Add(entry);
            return entry;
        }

        protected Button AddButton(string textPath, string visiblePath, Action clicked)
        {
            var button = new Button
            {
                FontFamily = (string)Application.Current.Resources["Roboto"],
                BackgroundColor = (Color)Application.Current.Resources["AccentColor"],
                TextColor = (Color)Application.Current.Resources["LabelColor3"]
            };
            button.SetBinding(Button.TextProperty, textPath);
            if (visiblePath != null)
                button.SetBinding(IsVisibleProperty, visiblePath);
            button.Clicked += (sender, e) => clicked();
            Body.Children.Add(button);
            return button;
        }

        /// <summary>
        /// The keyboard of an entry of the given input type
        /// </summary>
        protected static Keyboard KeyboardOf(DialogInputType type)
        {
            switch (type)
            {
                case DialogInputType.Email:
                    return Keyboard.Email;
                case DialogInputType.Number:
                case DialogInputType.DecimalNumber:
                case DialogInputType.NumericPassword:
                case DialogInputType.PasswordNumeric:
                    return Keyboard.Numeric;
                default:
                    return Keyboard.Default;
            }
        }
    }
}
