/*
 * Page view model that only sets its title to the localized categories caption.
 */
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
using ObvaVex.Components.Services;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
  public class FilterViewModel : BaseMobileNavigableViewModel
  {
    public FilterViewModel()
    {
      PageTitle = Commissioning.Mobile.Resources.ApplicaStrings.Categories;
    }
  }
}
