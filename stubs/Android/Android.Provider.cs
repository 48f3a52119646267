// Part of the Android host stand-in: Android.Provider names that the Android part uses.
namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionNfcSettings = "android.settings.NFC_SETTINGS";
        public const string ActionWifiSettings = "android.settings.WIFI_SETTINGS";
    }

    public static class OpenableColumns
    {
        public const string DisplayName = "_display_name";
        public const string Size = "_size";
    }

    /// <summary>
    /// Document URIs: content://authority/document/id (no documents provider runs here)
    /// </summary>
    public static class DocumentsContract
    {
        public static bool IsDocumentUri(Android.Content.Context context, Android.Net.Uri uri) => uri?.Scheme == "content" && uri.Path?.StartsWith("/document/") == true;

        public static string GetDocumentId(Android.Net.Uri documentUri) => documentUri.Path.Substring("/document/".Length);
    }

    public static class MediaStore
    {
        public static class Images
        {
            public static class Media
            {
                public static Android.Net.Uri ExternalContentUri => Android.Net.Uri.Parse("content://media/external/images/media");
            }
        }

        public static class Video
        {
            public static class Media
            {
                public static Android.Net.Uri ExternalContentUri => Android.Net.Uri.Parse("content://media/external/video/media");
            }
        }

        public static class Audio
        {
            public static class Media
            {
                public static Android.Net.Uri ExternalContentUri => Android.Net.Uri.Parse("content://media/external/audio/media");
            }
        }
    }
}
