// Part of the Android host stand-in: the framework's resource ids (android.R) that the Android part uses, as in framework-res.
namespace Android
{
    public sealed class Resource
    {
        public sealed class Attribute
        {
            public const int StateEnabled = 0x0101009e;
            public const int StatePressed = 0x010100a7;
        }

        public sealed class Id
        {
            public const int Content = 0x01020002;
        }

        public sealed class Style
        {
            public const int ThemeDeviceDefaultDialog = 0x0103012e;
        }
    }
}
