/*
 * Lists the workspace manuals and opens the one the user picks. The list is built on the first
 * Appear and reused afterwards. PDF manuals go to the platform PDF opener, and HTML manuals go to
 * a configured HTML view model.
 */
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Commissioning.Mobile.Services.Contracts;
using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
using ObvaVex.Components.Services;
using ObvaVex.Components.ViewModels;
using ObvaVex.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    public class ManualsListViewModel : BaseMobileNavigableViewModel
    {
        #region Properties

        public class ManualAdapter
        {
            public Manual Manual { get; }

            /// <summary>
            /// Falls back to an empty name when there is no manual.
            /// </summary>
            public string Name => Manual?.Name ?? string.Empty;

            public ManualAdapter(Manual manual)
            {
                Manual = manual;
            }
        }

        public List<ManualAdapter> Manuals { get; set; }

        #endregion

        #region Methods

        public override void Appear()
        {
            // Manuals are loaded only once, so manuals added later appear only in a new instance.
            if (Manuals == null)
            {
                MobileWorkspace.InitializeManuals();
                Manuals = MobileWorkspace.Manuals.Select(manual => new ManualAdapter(manual)).ToList();
            }

            base.Appear();
        }

        public void ExecuteOpenPDF(ManualAdapter manualAdapter)
        {
            // Manual types other than Pdf and Html are ignored.
            switch (manualAdapter.Manual.Type)
            {
                case Manual.ManualType.Pdf:
                    IoC.Instance.Resolve<IPdfOpener>().OpenPDF(manualAdapter.Manual.Path);
                    break;
                case Manual.ManualType.Html:
                    var manualViewModel = IoC.Instance.Resolve<HtmlManualViewModel>();
                    manualViewModel.PageTitle = manualAdapter.Name;
                    manualViewModel.UpdateUrl(manualAdapter.Manual.Path);
                    // The page is given the documents folder as its domain and is then shown
                    // through Appear.
                    manualViewModel.UpdateDomain(MobileWorkspace.Paths.DocumentsFolder);
                    manualViewModel.Appear();
                    break;
            }

        }

        #endregion
    }
}
