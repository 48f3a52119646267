/*
 * Shows the configuration wizard's web content from the workspace's current UI folder and keeps a
 * toolbar apply icon in step with the active profile's parameters. Initialize subscribes to each
 * parameter's change notifications and Release removes them, so the two calls must be paired.
 * Between them, any change to IsModified recomputes the icon on the UI thread. The apply command
 * and the error path both navigate through page factories on the master page.
 */
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Components.Commands;
using ObvaVex.Components.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using AP = ObvaVex.Commissioning.Mobile.Resources.ApplicaStrings;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    public class DynamicUIViewModel : WebContentViewModel
    {

        string applyChangesImageSource = "ic_toolbar_apply.png";
        public string ApplyChangesImageSource
        {
            get => applyChangesImageSource;
            set => SetProperty(ref applyChangesImageSource, value);
        }

        /// <summary>
        /// Rebuilt from the active profile on every read, so Initialize and Release each walk the
        /// profile's parameters as they are at that moment.
        /// </summary>
        List<Parameter> Parameters => ((WorkspaceManagerViewModel) MobileWorkspace).ActiveProfile.Parameters.ToList<Parameter>();


        ICommand applyChangesCommand;

        public ICommand ApplyChanges => applyChangesCommand ?? (applyChangesCommand = new DelegateCommand(ExecuteApplyChanges));


        public DynamicUIViewModel()
        {
            PageTitle = AP.ConfigurationWizard;
            SetRootFolder(MobileWorkspace.GetCurrentUIFolderPath());
        }

        void ExecuteApplyChanges()
        {
            MasterPageViewModel.ChangesListViewModelFactory().Appear();
        }

        public override void Initialize()
        {
            base.Initialize();

            foreach (Parameter parameter in Parameters)
                parameter.PropertyChanged += Parameter_PropertyChanged;

            SetIcon();
        }


        public override void Release()
        {
            foreach (Parameter parameter in Parameters)
                parameter.PropertyChanged -= Parameter_PropertyChanged;

            base.Release();
        }

        public override void OnError()
        {
            MasterPageViewModel.DynamicUIViewModelFactory().Appear();
        }

        void SetIcon()
        {
            // Only parameters that are both modified and watched count, so a modified parameter
            // with a null Watch leaves the plain icon.
            List<Parameter> modifiedParameters = Parameters.Where(parameter => parameter.IsModified && parameter.Watch != null).ToList();
            ApplyChangesImageSource = modifiedParameters.Count() > 0 ? "ic_toolbar_apply_changes.png" : "ic_toolbar_apply.png";
        }

        void Parameter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsModified")
            {
                // Change notifications may arrive off the UI thread, so the icon update is handed
                // to the dispatcher instead of being set directly.
                DispatcherService.ExecuteOnUiThread(() => SetIcon());
            }
        }

    }
}
