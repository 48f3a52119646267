// Part of the Android host stand-in: Android.Util types that the Android part uses.
namespace Android.Util
{
    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
        Pt = 3,
        In = 4,
        Mm = 5
    }

    /// <summary>
    /// The host screen: 1080 x 1920 pixels at 480 dpi (scale 3, as the renderer stand-in's device info)
    /// </summary>
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; } = 1080;

        public int HeightPixels { get; set; } = 1920;

        public float Density { get; set; } = 3;

        public int DensityDpi { get; set; } = 480;

        public float ScaledDensity { get; set; } = 3;

        public float Xdpi { get; set; } = 480;

        public float Ydpi { get; set; } = 480;
    }

    public static class TypedValue
    {
        /// <summary>
        /// A dimension in pixels
        /// </summary>
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit)
            {
                case ComplexUnitType.Dip: return value * metrics.Density;
                case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
                case ComplexUnitType.Pt: return value * metrics.Xdpi / 72;
                case ComplexUnitType.In: return value * metrics.Xdpi;
                case ComplexUnitType.Mm: return value * metrics.Xdpi / 25.4f;
                default: return value;
            }
        }
    }
}
