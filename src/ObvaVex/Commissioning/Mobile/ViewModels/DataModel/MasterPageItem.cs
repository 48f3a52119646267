/*
 * Describes one menu entry: title, optional icon, enabled flag, an automation id built from the
 * title, and a factory for the view model to open.
 */
using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
using System;

namespace ObvaVex.Commissioning.Mobile.ViewModels.DataModel
{
    public class MasterPageItem
    {
        public string Title { get; set; }
        public string ContentDescription { get { return AutomationConstants.ID_MASTER_PAGE_ITEM + "_" + Title; } }
        public string IconSource { get; set; }
        public bool HasIcon => IconSource != null;
        public bool IsEnabled { get; set; }

        public Func<BaseMobileNavigableViewModel> ProduceTargetViewModel { get; set; }
    }
}
