/*
 * Stores an ARGB color as four bytes and converts to and from a packed 32-bit int with alpha in
 * the top byte.
 */
namespace ObvaVex.Services
{
    public struct Color
    {
        public static Color Empty = new Color();
        public static Color Black = new Color(150, 0, 0, 0);
        public static Color White = new Color(255, 255, 255, 255);

        public byte A { get; private set; }
        public byte R { get; private set; }
        public byte G { get; private set; }
        public byte B { get; private set; }

        public Color(byte a, byte r, byte g, byte b)
        {
            A = a;
            R = r;
            G = g;
            B = b;
        }

        /// <summary>
        /// Example: 0xFF102030 gives A 255, R 16, G 32, B 48. ToArgb rebuilds the same negative int
        /// because the shifted bytes never overlap.
        /// </summary>
        public Color(int argb)
        {
            A = (byte)(argb >> 24);
            R = (byte)(argb >> 16);
            G = (byte)(argb >> 8);
            B = (byte)argb;
        }

        public int ToArgb()
        {
            return (A << 24) + (R << 16) + (G << 8) + B;
        }
    }
}
