/*
 * Picks the manual to show: CurrentManual is set only when exactly one manual exists, and it stays
 * null otherwise.
 */
using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
using System;
using System.Linq;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    public class ManualViewModel : BaseMobileNavigableViewModel
    {
        #region Properties

        public string CurrentManual { get; set; }

        #endregion

        #region Constructors

        public ManualViewModel()
        {
            if (MobileWorkspace.Manuals.Count() == 1)
            {
                CurrentManual = MobileWorkspace.Manuals.First().Path;
            }
        }

        #endregion
    }
}
