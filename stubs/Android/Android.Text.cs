// Part of the Android host stand-in: Android.Text, .Text.Style and .Text.Method types that the Android part uses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Android.Graphics;
using Java.Lang;

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 0x1,
        ClassNumber = 0x2,
        ClassPhone = 0x3,
        TextVariationPassword = 0x80,
        NumberFlagSigned = 0x1000,
        NumberFlagDecimal = 0x2000
    }

    [Flags]
    public enum SpanTypes
    {
        InclusiveExclusive = 0x11,
        InclusiveInclusive = 0x12,
        ExclusiveExclusive = 0x21,
        ExclusiveInclusive = 0x22
    }

    [Flags]
    public enum FromHtmlOptions
    {
        ModeLegacy = 0,
        SeparatorLineBreakParagraph = 1
    }

    /// <summary>
    /// Text with marker objects (spans) over ranges of it
    /// </summary>
    public interface ISpanned : ICharSequence
    {
        Java.Lang.Object[] GetSpans(int start, int end, Class type);

        int GetSpanStart(Java.Lang.Object tag);

        int GetSpanEnd(Java.Lang.Object tag);

        SpanTypes GetSpanFlags(Java.Lang.Object tag);
    }

    public class SpannableString : Java.Lang.Object, ISpanned
    {
        private readonly string text;
        private readonly List<(Java.Lang.Object What, int Start, int End, SpanTypes Flags)> spans = new List<(Java.Lang.Object, int, int, SpanTypes)>();

        public SpannableString(string source)
        {
            text = source ?? string.Empty;
        }

        /// <summary>
        /// The text and, for a spanned source, a copy of its spans
        /// </summary>
        public SpannableString(ICharSequence source) : this(source?.ToString())
        {
            if (source is ISpanned spanned)
            {
                foreach (Java.Lang.Object span in spanned.GetSpans(0, text.Length, null))
                    spans.Add((span, spanned.GetSpanStart(span), spanned.GetSpanEnd(span), spanned.GetSpanFlags(span)));
            }
        }

        public int Length() => text.Length;

        /// <summary>
        /// The spans over [start, end] that are of the class given (all when it is null), in the order they were set
        /// </summary>
        public Java.Lang.Object[] GetSpans(int start, int end, Class type) => spans
            .Where(s => s.Start <= end && s.End >= start && (type?.Type == null || type.Type.IsInstanceOfType(s.What)))
            .Select(s => s.What)
            .ToArray();

        public int GetSpanStart(Java.Lang.Object tag) => Find(tag)?.Start ?? -1;

        public int GetSpanEnd(Java.Lang.Object tag) => Find(tag)?.End ?? -1;

        public SpanTypes GetSpanFlags(Java.Lang.Object tag) => Find(tag)?.Flags ?? 0;

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            RemoveSpan(what);
            spans.Add((what, start, end, flags));
        }

        public void RemoveSpan(Java.Lang.Object what) => spans.RemoveAll(s => s.What == what);

        public override string ToString() => text;

        private (Java.Lang.Object What, int Start, int End, SpanTypes Flags)? Find(Java.Lang.Object tag)
        {
            foreach (var span in spans)
            {
                if (span.What == tag)
                    return span;
            }
            return null;
        }
    }

    public class TextPaint : Paint
    {
    }

    public static class Html
    {
        /// <summary>
        /// The text of an HTML fragment: tags dropped, entities decoded, line breaks for br and block ends
        /// (one between paragraphs with SeparatorLineBreakParagraph, else two)
        /// </summary>
        public static ISpanned FromHtml(string source, FromHtmlOptions flags)
        {
            string paragraph = flags.HasFlag(FromHtmlOptions.SeparatorLineBreakParagraph) ? "\n" : "\n\n";
            string text = Regex.Replace(source ?? string.Empty, @"\s+", " ");
            text = Regex.Replace(text, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"</(p|div|h[1-6]|li|tr)\s*>", paragraph, RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<[^>]*>", string.Empty);
            return new SpannableString(WebUtility.HtmlDecode(text).Trim());
        }

        public static ISpanned FromHtml(string source) => FromHtml(source, FromHtmlOptions.ModeLegacy);
    }
}

namespace Android.Text.Style
{
    public abstract class CharacterStyle : Java.Lang.Object
    {
        public abstract void UpdateDrawState(TextPaint tp);
    }

    public abstract class MetricAffectingSpan : CharacterStyle
    {
        public abstract void UpdateMeasureState(TextPaint textPaint);
    }
}

namespace Android.Text.Method
{
    /// <summary>
    /// Turns key presses into text changes; a text view without one takes no typing
    /// </summary>
    public interface IKeyListener
    {
        InputTypes InputType { get; }
    }
}
