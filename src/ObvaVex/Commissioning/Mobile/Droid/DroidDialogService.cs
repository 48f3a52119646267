/*
 * Implements the platform file dialogs on Android through intents: picking a file, picking a
 * folder tree and handing a file to a share chooser. Each intent is launched through the current
 * activity cast to IIntentsLauncher, inside ExecuteForeground, and the data URI of the returned
 * intent is then resolved. The path-returning picker uses the local path when the URI maps to an
 * existing file. Otherwise it copies the content into the app's external files folder under its
 * display name, after checking that the target stays inside that folder and has the expected
 * extension. The stream picker only works out the name and opens the content directly. GetPath and
 * its helpers map document, content and file URIs to filesystem paths where the providers expose
 * them.
 */
using Android.Content;
using Android.Database;
using Android.Net;
using Android.OS;
using Android.Provider;
using AndroidX.Core.Content;
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Mobile.Services;
using ObvaVex.Commissioning.Mobile.Services.Contracts;
using ObvaVex.Components.Services;
using ObvaVex.Mobile.Contracts;
using ObvaVex.Utils;
using Java.IO;
using Plugin.CurrentActivity;
using System;
using System.IO;
using System.Text;
using Environment = Android.OS.Environment;
using Path = System.IO.Path;

namespace ObvaVex.Commissioning.Mobile.Droid
{
    public class DroidDialogService : MobileDialogService
    {
        //-------------------------------------------------------------------------------------
        public DroidDialogService(IDispatcherService dispatcherService, ILoadingService loadingService, IPopupService popupService) : 
            base(dispatcherService, loadingService, popupService)
        {
        }

        //-------------------------------------------------------------------------------------
        private const string DIALOG_TAG = "DIALOG_TAG";
        /// <summary>
        /// Returns a one-element array holding a readable local path, or null when nothing is
        /// picked, the name leaves the folder, the extension does not match, or any step throws.
        /// </summary>
        public override string[] BrowseFile(DialogFileSettings settings)
        {
            Intent intent = new Intent();
            if (!string.IsNullOrEmpty(settings.DefaultFileName))
            {
                // The default name is only passed to the picker as a file URI hint.
                intent.SetData(Android.Net.Uri.Parse("file:///" + settings.DefaultFileName));
            }
            intent.SetType("application/*");
            intent.SetAction(Intent.ActionGetContent);
            // ExecuteForeground runs the chooser and returns the resulting intent; null is treated
            // as nothing picked.
            var data = ExecuteForeground(() => (CrossCurrentActivity.Current.Activity as IIntentsLauncher).StartActivityWaitForResult(Intent.CreateChooser(intent, settings.Title)));
            if (data != null)
            {
                try
                {
                    Android.Net.Uri uri = data.Data;
                    string uriPath = GetPath(CrossCurrentActivity.Current.Activity, uri);

                    // When the URI resolves to an existing local file, that path is returned as is
                    // and nothing is copied.
                    if (System.IO.File.Exists(uriPath))
                    {
                        return new[] { uriPath };
                    }
                    else
                    {

                        string fileName = null;
                        // A null MIME type means the resolver does not know the URI, so the name
                        // comes from the resolved path, or from the last segment of the URI string
                        // when no path was found.
                        if (CrossCurrentActivity.Current.Activity.ContentResolver.GetType(uri) == null)
                        {
                            if (uriPath == null)
                                fileName = Path.GetFileName(uri.ToString());
                            else
                                fileName = Path.GetFileName(uriPath);
                        }
                        else
                        {
                            Android.Net.Uri returnUri = data.Data;
                            // For a known content URI, the provider is queried and the display
                            // name column of the first row becomes the file name.
                            var cursor = CrossCurrentActivity.Current.Activity.ContentResolver.Query(returnUri, null, null, null, null);
                            try
                            {
                                int nameIndex = cursor.GetColumnIndex(OpenableColumns.DisplayName);
                                cursor.MoveToFirst();
                                fileName = cursor.GetString(nameIndex);
                            }
                            finally
                            {
                                // The cursor is closed in finally, so it is released even when
                                // reading the name throws.
                                cursor?.Close();
                            }
                        }

                        // Copies land in the app-specific external files directory.
                        var internalFilesDir = CrossCurrentActivity.Current.Activity.GetExternalFilesDir(null).ToString();
                        try
                        {
                            string file = PathUtils.Combine(internalFilesDir, fileName);
                            // A display name with relative segments such as ".." could resolve
                            // outside the folder, so such targets return null before anything is
                            // written.
                            if (!IsInsideFolder(internalFilesDir, file))
                                return null;
                            // ensure file extension
                            if (!string.IsNullOrEmpty(settings.DefaultExtension))
                            {
                                // Only the extensions are compared, ordinally and
                                // case-sensitively: with DefaultExtension ".csv" or "*.csv" the
                                // expected value is ".csv", so "data.csv" passes and "data.CSV"
                                // returns null.
                                if (Path.GetExtension(file) != Path.GetExtension(settings.DefaultExtension))
                                    return null;
                            }
                            // FileOutputStream truncates an existing file, so an earlier copy with
                            // the same name is overwritten.
                            CopyFileStream(new Java.IO.File(file), uri, CrossCurrentActivity.Current.Activity);
                            // The path is returned only if the copy produced the file; otherwise
                            // control falls through to the final null.
                            if (System.IO.File.Exists(file))
                            {
                                return new[] { file };
                            }
                        }
                        catch
                        {
                            return null;
                        }
                    }
                    
                }
                catch 
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the same picking and naming as the array variant but returns an open stream on the
        /// content itself without copying; the caller has to dispose it. fileName is set to null on
        /// every path that returns null.
        /// </summary>
        public override Stream BrowseFile(string title, string defaultFileName, string defaultExtension, out string fileName)
        {
            Intent intent = new Intent();
            if (!string.IsNullOrEmpty(defaultFileName))
            {
                intent.SetData(Android.Net.Uri.Parse("file:///" + defaultFileName));
            }
            intent.SetType("application/*");
            intent.SetAction(Intent.ActionGetContent);
            var data = ExecuteForeground(() => (CrossCurrentActivity.Current.Activity as IIntentsLauncher).StartActivityWaitForResult(Intent.CreateChooser(intent, title)));
            if (data != null)
            {
                try
                {
                    Android.Net.Uri uri = data.Data;
                    // As in the array variant, an unknown MIME type means the name comes from the
                    // resolved path or the URI string, and a known one means it comes from the
                    // provider's display name column.
                    if (CrossCurrentActivity.Current.Activity.ContentResolver.GetType(uri) == null)
                    {
                        string uriPath = GetPath(CrossCurrentActivity.Current.Activity, uri);
                        if (uriPath == null)
                            fileName = Path.GetFileName(uri.ToString());
                        else
                            fileName = Path.GetFileName(uriPath);
                    }
                    else
                    {
                        Android.Net.Uri returnUri = data.Data;
                        var cursor = CrossCurrentActivity.Current.Activity.ContentResolver.Query(returnUri, null, null, null, null);
                        try
                        {
                            int nameIndex = cursor.GetColumnIndex(OpenableColumns.DisplayName);
                            cursor.MoveToFirst();
                            fileName = cursor.GetString(nameIndex);
                        }
                        finally
                        {
                            cursor?.Close();
                        }
                    }

                    // The path built from the folder and the name is used only to check the
                    // extension; no file is written here.
                    var internalFilesDir = CrossCurrentActivity.Current.Activity.GetExternalFilesDir(null).ToString();
                    try
                    {
                        string file = PathUtils.Combine(internalFilesDir, fileName);
                        // ensure file extension
                        if (!string.IsNullOrEmpty(defaultExtension))
                        {
                            // Same ordinal extension check as the array variant: ".csv" expected,
                            // "report.CSV" rejected.
                            if (Path.GetExtension(file) != Path.GetExtension(defaultExtension))
                            {
                                fileName = null;
                                return null;
                            }
                        }
                        // The stream reads the picked content through the content resolver,
                        // whatever its source.
                        return CrossCurrentActivity.Current.Activity.ContentResolver.OpenInputStream(uri);
                    }
                    catch
                    {
                        fileName = null;
                        return null;
                    }
                }
                catch {
                    fileName = null;
                    return null;
                }
            }
            fileName = null;
            return null;
        }

        /// <summary>
        /// Opens the system folder-tree picker and returns the chosen tree URI as a content URI
        /// string, not a filesystem path, or null when nothing is picked.
        /// </summary>
        public override string BrowseFolder(string defaultFolderName = null)
        {
            Intent intent = new Intent(Intent.ActionOpenDocumentTree);
            string path = null;

            // path is assigned inside the lambda, so the returned value depends on
            // ExecuteForeground having run the lambda before it returns.
            ExecuteForeground(() => {
                var data = (CrossCurrentActivity.Current.Activity as IIntentsLauncher).StartActivityWaitForResult(intent);
                if (data == null)
                {
                    return;
                }

                path = data.DataString;
            });

            return path;
        }

        /// <summary>
        /// Offers the file to other apps through a send chooser rather than writing anything. The
        /// path is exposed through the app's FileProvider authority (package name plus
        /// ".provider"). Returns true once the chooser has been launched, and false when no URI is
        /// produced or any step throws, for example when FileProvider rejects a file outside its
        /// configured paths.
        /// </summary>
        public override bool SaveFile(string path)
        {
            try
            {
                Java.IO.File file = new Java.IO.File(path);
                Android.Net.Uri uri = FileProvider.GetUriForFile(CrossCurrentActivity.Current.Activity, (CrossCurrentActivity.Current.Activity).ApplicationContext.PackageName + ".provider", file);
                if (uri == null)
                {
                    return false;
                }

                Intent intent = new Intent(Intent.ActionSend);
                intent.PutExtra(Intent.ExtraStream, uri);
                intent.PutExtra(Intent.ExtraEmail, string.Empty);
                // The MIME type comes from the resolver for the provider URI, so the receiving app
                // sees the file's real type.
                intent.SetDataAndType(uri, Android.App.Application.Context.ContentResolver.GetType(uri));
                // GrantReadUriPermission lets the receiving app read the provider URI; NewTask
                // allows the start outside an activity task.
                intent.SetFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.NewTask);
                ExecuteForeground(() => (CrossCurrentActivity.Current.Activity as IIntentsLauncher).StartActivityWaitForResult(Intent.CreateChooser(intent, "")));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Adding a trailing separator to the root keeps look-alike siblings out: for the folder
        /// /data/files the root is /data/files/, so /data/files2/a.txt fails and /data/files/a.txt
        /// passes. GetFullPath resolves ".." segments before the comparison.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            var root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
        }

        /// <summary>
        /// Copies the content in 1 KB chunks. On any failure a partly written destination is
        /// deleted and the exception is rethrown, to be caught by BrowseFile.
        /// </summary>
        private void CopyFileStream(Java.IO.File dest, Android.Net.Uri uri, Context context)
        {
            try
            {
                using (Stream input = context.ContentResolver.OpenInputStream(uri))
                using (var output = new Java.IO.FileOutputStream(dest))
                {
                    byte[] buffer = new byte[1024];
                    int len;
                    while ((len = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, len);
                    }
                }
            }
            catch
            {
                if (dest.Exists())
                    dest.Delete();
                throw;
            }
        }


        /// <summary>
        /// Maps a URI to a filesystem path, or returns null when none can be derived. Document URIs
        /// from the external storage, downloads and media providers are resolved by their document
        /// id, other content URIs query the provider's _data column, and file URIs return their
        /// path.
        /// </summary>
        public static string GetPath(Context context, Android.Net.Uri uri)
        {
            // DocumentProvider
            if (DocumentsContract.IsDocumentUri(context, uri))
            {
                // ExternalStorageProvider
                if (IsExternalStorageDocument(uri))
                {
                    // A document id such as "primary:Download/a.pdf" splits into the volume
                    // "primary" and the relative path, giving the external storage directory +
                    // "/Download/a.pdf"; other volumes fall through to the final null.
                    var docId = DocumentsContract.GetDocumentId(uri);
                    var split = docId.Split(':');
                    var type = split[0];

                    if ("primary".Equals(type, StringComparison.OrdinalIgnoreCase))
                    {
                        return Environment.ExternalStorageDirectory.AbsolutePath + "/" + split[1];

                    }
                }
                // DownloadsProvider
                else if (IsDownloadsDocument(uri))
                {
                    // A download id that is not numeric gives null instead of a parse exception.
                    var id = DocumentsContract.GetDocumentId(uri);
                    if (!long.TryParse(id, out long downloadId))
                        return null;
                    var contentUri = ContentUris.WithAppendedId(
                        Android.Net.Uri.Parse("content://downloads/public_downloads"), downloadId);



                    return GetDataColumn(context, contentUri, null, null);
                }
                // MediaProvider
                else if (IsMediaDocument(uri))
                {
                    // A media id such as "image:42" selects the image table and queries the row
                    // with _id 42; any other type gives null.
                    var docId = DocumentsContract.GetDocumentId(uri);
                    var split = docId.Split(':');
                    var type = split[0];

                    Android.Net.Uri contentUri = null;
                    if ("image".Equals(type))
                    {
                        contentUri = MediaStore.Images.Media.ExternalContentUri;
                    }
                    else if ("video".Equals(type))
                    {
                        contentUri = MediaStore.Video.Media.ExternalContentUri;
                    }
                    else if ("audio".Equals(type))
                    {
                        contentUri = MediaStore.Audio.Media.ExternalContentUri;
                    }

                    if (contentUri == null)
                        return null;
                    var selection = "_id=?";
                    var selectionArgs = new[] { split[1] };
                    return GetDataColumn(context, contentUri, selection, selectionArgs);
                }
            }

            else if ("content".Equals(uri.Scheme, StringComparison.OrdinalIgnoreCase))
            {
                // Return the remote address
                if (IsGooglePhotosUri(uri))
                    return uri.LastPathSegment;


                return GetDataColumn(context, uri, null, null);
            }
            // File
            else if ("file".Equals(uri.Scheme, StringComparison.OrdinalIgnoreCase))
            {
                return uri.Path;
            }

            return null;
        }



        /// <summary>
        /// Queries only the _data column and returns its value from the first row, or null when the
        /// provider returns no cursor or no rows; GetColumnIndexOrThrow throws when the provider
        /// lacks the column.
        /// </summary>
        public static string GetDataColumn(Context context, Android.Net.Uri uri, string selection, string[] selectionArgs)
        {
            ICursor cursor = null;
            var column = "_data";
            var projection = new[] { column };

            try
            {
                cursor = context.ContentResolver.Query(uri, projection, selection, selectionArgs, null);
                if (cursor != null && cursor.MoveToFirst())
                {
                    int index = cursor.GetColumnIndexOrThrow(column);
                    return cursor.GetString(index);
                }
            }
            finally
            {
                if (cursor != null)
                    cursor.Close();
            }
            return null;
        }


        /// <summary>
        /// @param uri The Uri to check.
        /// @return Whether the Uri authority is ExternalStorageProvider.
        /// </summary>
        public static bool IsExternalStorageDocument(Android.Net.Uri uri)
        {
            return "com.android.externalstorage.documents".Equals(uri.Authority);
        }

        /// <summary>
        /// @param uri The Uri to check.
        /// @return Whether the Uri authority is DownloadsProvider.
        /// </summary>
        public static bool IsDownloadsDocument(Android.Net.Uri uri)
        {
            return "com.android.providers.downloads.documents".Equals(uri.Authority);
        }

        /// <summary>
        /// @param uri The Uri to check.
        /// @return Whether the Uri authority is MediaProvider.
        /// </summary>
        public static bool IsMediaDocument(Android.Net.Uri uri)
        {
            return "com.android.providers.media.documents".Equals(uri.Authority);
        }

        /// <summary>
        /// @param uri The Uri to check.
        /// @return Whether the Uri authority is Google Photos.
        /// </summary>
        public static bool IsGooglePhotosUri(Android.Net.Uri uri)
        {
            return "com.google.android.apps.photos.content".Equals(uri.Authority);
        }

    }
}
