/*
 * Label with a bindable maximum number of lines, which the Android renderer applies.
 */
using Xamarin.Forms;

namespace ObvaVex.Commissioning.Mobile.UI.CustomControls
{
    /// <summary>
    /// Label limited to MaxLine lines.
    /// </summary>
    public class CustomLabel : Label
    {
        public static readonly BindableProperty MaxLineProperty = BindableProperty.Create(nameof(MaxLine), typeof(int), typeof(CustomLabel), 1);

        public int MaxLine
        {
            get { return (int)GetValue(MaxLineProperty); }
            set { SetValue(MaxLineProperty, value); }
        }
    }
}
