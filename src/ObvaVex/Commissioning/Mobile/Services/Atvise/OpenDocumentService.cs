/*
 * Opens a manual either by keyword, through a file index kept in the documents folder, or by a
 * path relative to that folder. PDFs go to the PDF opener and other files to an HTML manual view
 * with an optional bookmark. The method returns true only when something was opened, and any
 * exception in the process is turned into false.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using System.Linq;
using System.Globalization;
using ObvaVex.Targeting;
using ObvaVex.Utils;
using ObvaVex.Components.ViewModels;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Commissioning.WebServices.Atvise.Services;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.Mobile.Services.Contracts;
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using static ObvaVex.Commissioning.DataModels.WorkspacePackageProvider;
using System.Collections.Generic;

namespace ObvaVex.Commissioning.Mobile.Services.Atvise
{
    /// <summary>
    /// Service that manages open document requests from Atvise on mobile
    /// </summary>
    public class OpenDocumentService : BaseOpenDocumentService
    {
        /// <summary>
        /// The keyword takes priority over the path when both are set, and a request with neither
        /// returns false.
        /// </summary>
        protected override bool CreateRequestedViewModel(OpenDocumentRequest openDocumentRequest)
        {
            try
            {

                var workspace = IoC.Instance.Resolve<WorkspaceDesignerViewModel>();

                if (!string.IsNullOrWhiteSpace(openDocumentRequest.keyword))
                {
                    var curLang = CultureInfo.DefaultThreadCurrentUICulture.TwoLetterISOLanguageName.ToLowerInvariant();
                    // The index file is read and parsed anew on every keyword request, and a
                    // missing or unreadable file ends in the catch and returns false.
                    var manuals = JsonConvert.DeserializeObject<PacketFileInfoResponse>(File.ReadAllText(Path.Combine(workspace.Paths.DocumentsFolder, ".filesInfo.txt")));
                    // Keywords and tags are split on commas without trimming, so matches are
                    // exact. Keywords are case-sensitive, while tags are compared in lower case.
                    string manualPath = manuals.FileListInfo.FirstOrDefault(info => info.Keywords?.Split(',').Contains(openDocumentRequest.keyword) == true
                                                        && info.Tags?.Split(',').Any(t => t.ToLowerInvariant() == "lang_" + curLang) == true)?.PacketPath;
                    // The fallback chain for one keyword is: a tag matching the current language,
                    // such as lang_it, then lang_default, then lang_en, then entries with no tags
                    // at all. The first match in list order wins at each step.
                    manualPath = manualPath ?? manuals.FileListInfo.FirstOrDefault(info => info.Keywords?.Split(',').Contains(openDocumentRequest.keyword) == true
                                                        && info.Tags?.Split(',').Any(t => t.ToLowerInvariant() == "lang_default") == true)?.PacketPath;
                    manualPath = manualPath ?? manuals.FileListInfo.FirstOrDefault(info => info.Keywords?.Split(',').Contains(openDocumentRequest.keyword) == true
                                                        && info.Tags?.Split(',').Any(t => t.ToLowerInvariant() == "lang_en") == true)?.PacketPath;
                    manualPath = manualPath ?? manuals.FileListInfo.FirstOrDefault(info => info.Keywords?.Split(',').Contains(openDocumentRequest.keyword) == true
                                                        && string.IsNullOrWhiteSpace(info.Tags))?.PacketPath;

                    if (manualPath == null)
                        return false;

                    // The leading '/' is dropped so the packet path is joined as a relative path
                    // under VersionFolder.
                    if (manualPath.StartsWith("/"))
                    {
                        manualPath = manualPath.Remove(0, 1);
                    }

                    // The extension check ignores case, so ".PDF" also goes to the PDF opener.
                    if (manualPath.ToLower().EndsWith(".pdf"))
                    {
                        IoC.Instance.Resolve<IPdfOpener>().OpenPDF(PathUtils.Combine(workspace.Paths.VersionFolder, manualPath));
                    }
                    else
                    {
                        var vm = IoC.Instance.Resolve<HtmlManualViewModel>();
                        vm.PageTitle = openDocumentRequest.navBarTitle;
                        vm.UpdateUrl(PathUtils.Combine(workspace.Paths.VersionFolder, manualPath), openDocumentRequest.bookmark);
                        // The HTML view's domain is the version folder for keyword lookups, while
                        // path requests below use the documents folder.
                        vm.UpdateDomain(workspace.Paths.VersionFolder);
                        vm.Appear();
                    }
                    return true;
                }
                else if (!string.IsNullOrWhiteSpace(openDocumentRequest.path))
                {
                    string documentPath = PathUtils.Combine(workspace.Paths.DocumentsFolder, openDocumentRequest.path);
                    // Rejects paths that resolve outside the documents folder, for example ones
                    // built with "../" segments.
                    if (!IsInsideFolder(workspace.Paths.DocumentsFolder, documentPath))
                        return false;

                    if (openDocumentRequest.path.ToLower().EndsWith(".pdf"))
                    {
                        IoC.Instance.Resolve<IPdfOpener>().OpenPDF(documentPath);
                    }
                    else
                    {
                        var vm = IoC.Instance.Resolve<HtmlManualViewModel>();
                        vm.PageTitle = openDocumentRequest.navBarTitle;
                        vm.UpdateUrl(documentPath, openDocumentRequest.bookmark);
                        vm.UpdateDomain(workspace.Paths.DocumentsFolder);
                        vm.Appear();
                    }
                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Both paths are made absolute, and the base gets a trailing separator so that "/docs2/a"
        /// is not counted as inside "/docs". The prefix test is an ordinal comparison, and an empty
        /// folder means the current directory.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(basePath, StringComparison.Ordinal);
        }
    }
}
