// Part of the Android host stand-in: Xamarin.Forms' Android layer that the Android part uses (Forms.Init, the activity,
// renderer bases, colour and font extensions) over the renderer stand-in (stubs/Forms.Host). Nothing is drawn:
// a renderer keeps a native view in step with its element's text.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Xamarin.Forms.Platform.Host;
using AButton = Android.Widget.Button;
using AColor = Android.Graphics.Color;
using AContext = Android.Content.Context;
using AEditText = Android.Widget.EditText;
using ASwitch = Android.Widget.Switch;
using ATextView = Android.Widget.TextView;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;
using Bundle = Android.OS.Bundle;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// The activity given to Init
        /// </summary>
        public static AContext Context { get; private set; }

        public static void SetFlags(params string[] flags) => Device.SetFlags(flags);

        /// <summary>
        /// Sets up the renderer stand-in: its main thread and platform services, searching the activity's
        /// assembly, those it references and those loaded for the app's exported types
        /// </summary>
        public static void Init(AContext activity, Bundle bundle)
        {
            Assembly app = activity.GetType().Assembly;
            var assemblies = new List<Assembly> { app };
            foreach (AssemblyName name in app.GetReferencedAssemblies())
            {
                try
                {
                    assemblies.Add(Assembly.Load(name));
                }
                catch (Exception)
                {
                }
            }
            Context = activity;
            FormsHost.Init(assemblies.Concat(AppDomain.CurrentDomain.GetAssemblies()).Where(a => !a.IsDynamic).Distinct().ToArray());
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        public static int ToolbarResource { get; set; }

        public static int TabLayoutResource { get; set; }

        /// <summary>
        /// Makes the app current and starts it, on the main thread
        /// </summary>
        protected void LoadApplication(Application application)
        {
            if (!Forms.IsInitialized)
                throw new InvalidOperationException("Call Forms.Init() before LoadApplication()");
            FormsHost.OnMainThread(() =>
            {
                Application.Current = application;
                application.SendStart();
            });
        }

        /// <summary>
        /// Back goes to the top modal page, else to the main page (a navigation page pops); unhandled, the activity's
        /// </summary>
        public override void OnBackPressed()
        {
            bool handled = FormsHost.IsInitialized && FormsHost.OnMainThread(() =>
            {
                Page main = Application.Current?.MainPage;
                if (main == null)
                    return false;
                IReadOnlyList<Page> modals = main.Navigation.ModalStack;
                if (modals.Count == 0)
                    return main.SendBackButtonPressed();
                if (!modals[modals.Count - 1].SendBackButtonPressed())
                    main.Navigation.PopModalAsync();
                return true;
            });
            if (!handled)
                base.OnBackPressed();
        }
    }

    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }

        AView View { get; }

        void SetElement(VisualElement element);
    }

    public static class Platform
    {
        private static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();

        /// <summary>
        /// The element's renderer; an element nothing renders gets a plain one
        /// </summary>
        public static IVisualElementRenderer GetRenderer(VisualElement element)
        {
            if (element == null)
                return null;
            return renderers.GetValue(element, e =>
            {
                var renderer = new DefaultRenderer(Forms.Context);
                renderer.SetElement(e);
                return renderer;
            });
        }

        public static void SetRenderer(VisualElement element, IVisualElementRenderer renderer)
        {
            renderers.Remove(element);
            renderers.Add(element, renderer);
        }

        private class DefaultRenderer : AViewGroup, IVisualElementRenderer
        {
            public DefaultRenderer(AContext context) : base(context)
            {
            }

            public VisualElement Element { get; private set; }

            public AView View => this;

            public void SetElement(VisualElement element) => Element = element;
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    /// <summary>
    /// A renderer: a view group holding the native control for its element
    /// </summary>
    public abstract class ViewRenderer<TView, TNativeView> : AViewGroup, IVisualElementRenderer where TView : View where TNativeView : AView
    {
        protected ViewRenderer(AContext context) : base(context)
        {
        }

        public TView Element { get; private set; }

        public TNativeView Control { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        AView IVisualElementRenderer.View => this;

        public void SetElement(VisualElement element)
        {
            TView oldElement = Element;
            if (oldElement != null)
                oldElement.PropertyChanged -= OnPropertyChanged;
            Element = (TView)element;
            if (Element != null)
            {
                Element.PropertyChanged += OnPropertyChanged;
                Platform.SetRenderer(Element, this);
            }
            OnElementChanged(new ElementChangedEventArgs<TView>(oldElement, Element));
        }

        /// <summary>
        /// Creates the native control for a new element when there is none yet
        /// </summary>
        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            if (e.NewElement != null && Control == null)
            {
                TNativeView control = CreateNativeControl();
                if (control != null)
                    SetNativeControl(control);
            }
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        protected virtual TNativeView CreateNativeControl() => null;

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null)
                RemoveView(Control);
            Control = control;
            AddView(control);
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e) => OnElementPropertyChanged(sender, e);
    }

    /// <summary>
    /// A text renderer: the control shows the element's text, set again when one of the properties named changes
    /// </summary>
    public abstract class TextRenderer<TView, TNativeView> : ViewRenderer<TView, TNativeView> where TView : View where TNativeView : ATextView
    {
        private readonly string[] textProperties;

        protected TextRenderer(AContext context, params BindableProperty[] textProperties) : base(context)
        {
            this.textProperties = textProperties.Select(p => p.PropertyName).ToArray();
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control != null)
                Control.TextFormatted = GetText();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Control != null && textProperties.Contains(e.PropertyName))
                Control.TextFormatted = GetText();
        }

        private protected abstract Java.Lang.ICharSequence GetText();
    }

    public class ButtonRenderer : TextRenderer<Button, AButton>
    {
        public ButtonRenderer(AContext context) : base(context, Button.TextProperty)
        {
        }

        protected override AButton CreateNativeControl() => new AButton(Context);

        private protected override Java.Lang.ICharSequence GetText() => new SpannableString(Element.Text);
    }

    public class EntryRenderer : TextRenderer<Entry, AEditText>
    {
        public EntryRenderer(AContext context) : base(context, Entry.TextProperty)
        {
        }

        protected override AEditText CreateNativeControl() => new AEditText(Context);

        private protected override Java.Lang.ICharSequence GetText() => new SpannableString(Element.Text);
    }

    public class LabelRenderer : TextRenderer<Label, ATextView>
    {
        public LabelRenderer(AContext context) : base(context, Label.TextProperty, Label.FormattedTextProperty)
        {
        }

        protected override ATextView CreateNativeControl() => new ATextView(Context);

        private protected override Java.Lang.ICharSequence GetText() => Element.FormattedText != null
            ? Element.FormattedText.ToAttributed(Font.OfSize(Element.FontFamily, Element.FontSize).WithAttributes(Element.FontAttributes), Element.TextColor, Control)
            : new SpannableString(Element.Text);
    }

    public class PickerRenderer : TextRenderer<Picker, AEditText>
    {
        public PickerRenderer(AContext context) : base(context, Picker.SelectedIndexProperty)
        {
        }

        protected override AEditText CreateNativeControl() => new AEditText(Context);

        private protected override Java.Lang.ICharSequence GetText() => new SpannableString(Element.SelectedIndex >= 0 && Element.SelectedIndex < Element.Items.Count ? Element.Items[Element.SelectedIndex] : string.Empty);
    }

    public class SwitchRenderer : ViewRenderer<Switch, ASwitch>
    {
        public SwitchRenderer(AContext context) : base(context)
        {
        }

        protected override ASwitch CreateNativeControl() => new ASwitch(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<Switch> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
                Control.Checked = e.NewElement.IsToggled;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Switch.IsToggledProperty.PropertyName)
                Control.Checked = Element.IsToggled;
        }
    }

    /// <summary>
    /// A box: nothing to show but its element
    /// </summary>
    public class BoxRenderer : ViewRenderer<BoxView, AView>
    {
        public BoxRenderer(AContext context) : base(context)
        {
        }
    }

    public static class ColorExtensions
    {
        /// <summary>
        /// The ARGB colour; Color.Default (components -1) is transparent
        /// </summary>
        public static AColor ToAndroid(this Color self) => new AColor(Component(self.R), Component(self.G), Component(self.B), Component(self.A));

        public static AColor ToAndroid(this Color self, Color defaultColor) => self.IsDefault ? defaultColor.ToAndroid() : self.ToAndroid();

        private static int Component(double value) => (int)Math.Round(Math.Clamp(value, 0, 1) * 255);
    }

    public static class FontExtensions
    {
        /// <summary>
        /// The font's size in scaled pixels (sp): 14 for the default font
        /// </summary>
        public static float ToScaledPixel(this Font self)
        {
            if (self.IsDefault)
                return 14;
            if (self.UseNamedSize)
                return (float)Device.GetNamedSize(self.NamedSize, typeof(Label), false);
            return (float)self.FontSize;
        }
    }

    public static class FormattedStringExtensions
    {
        /// <summary>
        /// The spans' text, each span marked with a FontSpan of its font (the default's family and size where it
        /// has none)
        /// </summary>
        public static SpannableString ToAttributed(this FormattedString formattedString, Font defaultFont, Color defaultForegroundColor, ATextView view)
        {
            if (formattedString == null)
                return null;
            var text = new SpannableString(string.Concat(formattedString.Spans.Select(s => s.Text)));
            int start = 0;
            foreach (Span span in formattedString.Spans)
            {
                int end = start + (span.Text?.Length ?? 0);
                var font = Font.OfSize(span.FontFamily ?? defaultFont.FontFamily, span.FontSize >= 0 ? span.FontSize : defaultFont.FontSize).WithAttributes(span.FontAttributes);
                text.SetSpan(new FontSpan(font, view), start, end, SpanTypes.InclusiveExclusive);
                start = end;
            }
            return text;
        }

        private class FontSpan : MetricAffectingSpan
        {
            public FontSpan(Font font, ATextView view)
            {
                Font = font;
                TextView = view;
            }

            public Font Font { get; }

            public ATextView TextView { get; }

            public override void UpdateDrawState(TextPaint tp) => Apply(tp);

            public override void UpdateMeasureState(TextPaint textPaint) => Apply(textPaint);

            private void Apply(TextPaint paint) => paint.TextSize = TypedValue.ApplyDimension(ComplexUnitType.Sp, Font.ToScaledPixel(), TextView.Resources.DisplayMetrics);
        }
    }
}
