// Part of the Android host stand-in: Android.Graphics and Android.Graphics.Drawables types that the Android part uses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Android.Content;
using Android.Content.Res;

namespace Android.Graphics
{
    /// <summary>
    /// An ARGB colour
    /// </summary>
    public struct Color
    {
        private readonly int argb;

        public Color(int argb)
        {
            this.argb = argb;
        }

        public Color(int r, int g, int b, int a = 255)
        {
            argb = (a & 0xFF) << 24 | (r & 0xFF) << 16 | (g & 0xFF) << 8 | (b & 0xFF);
        }

        public static Color Transparent => new Color(0);

        public byte A => (byte)(argb >> 24);

        public byte R => (byte)(argb >> 16);

        public byte G => (byte)(argb >> 8);

        public byte B => (byte)argb;

        public int ToArgb() => argb;

        /// <summary>
        /// "#RRGGBB", "#AARRGGBB" or a colour name
        /// </summary>
        public static Color ParseColor(string colorString)
        {
            if (colorString.StartsWith("#") && (colorString.Length == 7 || colorString.Length == 9))
            {
                int value = (int)uint.Parse(colorString.Substring(1), NumberStyles.HexNumber);
                return new Color(colorString.Length == 7 ? value | unchecked((int)0xFF000000) : value);
            }
            System.Drawing.Color named = System.Drawing.Color.FromName(colorString);
            if (!named.IsKnownColor)
                throw new ArgumentException("Unknown color: " + colorString);
            return new Color(named.ToArgb());
        }

        public static implicit operator int(Color color) => color.argb;

        public override string ToString() => "#" + argb.ToString("X8");
    }

    public class Typeface : Java.Lang.Object
    {
        private Typeface(string name)
        {
            Name = name;
        }

        public static Typeface Default { get; } = new Typeface("sans-serif");

        /// <summary>
        /// The family name or asset path the typeface was made from
        /// </summary>
        public string Name { get; }

        public static Typeface CreateFromAsset(AssetManager mgr, string path) => new Typeface(path);

        public override string ToString() => Name;
    }

    public class Paint : Java.Lang.Object
    {
        public Typeface Typeface { get; private set; }

        public float TextSize { get; set; } = 12;

        public Typeface SetTypeface(Typeface typeface) => Typeface = typeface;
    }

    /// <summary>
    /// An image, kept as the encoded bytes (PNG etc.) it was read from
    /// </summary>
    public class Bitmap : Java.Lang.Object
    {
        private readonly byte[] encoded;

        public Bitmap(byte[] encoded)
        {
            this.encoded = encoded;
        }

        public enum CompressFormat
        {
            Jpeg,
            Png,
            Webp
        }

        /// <summary>
        /// Writes the image's bytes as they were read: nothing is re-encoded here
        /// </summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            stream.Write(encoded, 0, encoded.Length);
            return true;
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }

    /// <summary>
    /// Drawables for view states (Android.Resource.Attribute ids, negative for "not")
    /// </summary>
    public class StateListDrawable : Drawable
    {
        private readonly List<(int[] States, Drawable Drawable)> states = new List<(int[], Drawable)>();

        public int StateCount => states.Count;

        public void AddState(int[] stateSet, Drawable drawable) => states.Add((stateSet, drawable));

        public int[] GetStateSet(int index) => states[index].States;

        public Drawable GetStateDrawable(int index) => states[index].Drawable;
    }

    public class Icon : Java.Lang.Object
    {
        private Icon(int resId)
        {
            ResId = resId;
        }

        public int ResId { get; }

        public static Icon CreateWithResource(Context context, int resId) => new Icon(resId);
    }
}
