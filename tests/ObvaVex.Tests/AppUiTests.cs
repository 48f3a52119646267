using System;
using System.IO;
using System.Linq;
using System.Threading;
using ObvaVex.Commissioning;
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Commissioning.Mobile.Services;
using ObvaVex.Commissioning.Mobile.Services.Contracts;
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using ObvaVex.Commissioning.Mobile.UI.Views;
using ObvaVex.Components.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Host;
using Xunit;

namespace ObvaVex.Tests
{
    /// <summary>
    /// The app's UI on the renderer stand-in (stubs/Forms.Host): the brand's App starts on the disclaimer, then the
    /// connection page opens in the master-detail page; view models open their views through the Navigator.
    /// </summary>
    [Collection("IoC")]
    public class AppUiTests : IDisposable
    {
        private readonly string appFolder = Path.Combine(Path.GetTempPath(), "obvavex-ui-" + Guid.NewGuid().ToString("N"));

        public AppUiTests()
        {
            FormsHost.Init(typeof(ObvaVex.Commissioning.Mobile.UI.App).Assembly);
            IoC.Reset();
            StandIns.TempPlatformService.Folder = appFolder;
            CommissioningConstants.ApplicationDataDir = appFolder;
            // As the platform does at its start: the shared services, then its own
            ObvaVex.Commissioning.Mobile.UI.App.InitIoC();
            IoC.Instance.Register<IPlatformService, StandIns.TempPlatformService>(true);
            IoC.Instance.Register<IRegistryService, StandIns.MemoryRegistry>(true);
            IoC.Instance.Register<LanguageService, ObvaVex.Commissioning.Mobile.Droid.DroidLanguageService>();
            IoC.Instance.AddCustomAssembly(typeof(ObvaVex.Commissioning.Mobile.UI.App).Assembly);
        }

        public void Dispose()
        {
            IoC.Reset();
            CommissioningConstants.ApplicationDataDir = null;
            if (Directory.Exists(appFolder))
                Directory.Delete(appFolder, true);
        }

        private static bool WaitFor(Func<bool> condition) => StandIns.WaitOnMainThread(condition);

        private static Page Shown() => ((NavigationPage)((MasterDetailPage)Application.Current.MainPage).Detail).CurrentPage;

        [Fact]
        public void AppStartsOnTheDisclaimerThenShowsTheConnectionPage()
        {
            var app = FormsHost.OnMainThread(() => new Rendarel.UI.App());

            var disclaimer = Assert.IsType<DisclaimerView>(app.MainPage);
            var viewModel = Assert.IsType<DisclaimerViewModel>(disclaimer.BindingContext);
            Assert.False(viewModel.Accept.CanExecute(null));
            viewModel.IsAccepted = true;
            viewModel.Accept.Execute(null);

            Assert.True(WaitFor(() => app.MainPage is MainMasterDetailPage && Shown() is ConnectionView));
            IoC.Instance.Resolve<IRegistryService>().TryGetValue("EulaVersion", out int eula, 0);
            Assert.Equal(1, eula);
        }

        [Fact]
        public void ViewModelOpensItsViewAndGoesBack()
        {
            IoC.Instance.Resolve<IRegistryService>().TrySetValue("EulaVersion", 1);
            var app = FormsHost.OnMainThread(() => new Rendarel.UI.App());
            Assert.True(WaitFor(() => Shown() is ConnectionView));

            var settings = IoC.Instance.Resolve<SettingsViewModel>();
            settings.Appear();
            Assert.True(WaitFor(() => Shown() is SettingsView && Shown().BindingContext == settings));

            settings.Disappear();
            Assert.True(WaitFor(() => Shown() is ConnectionView));
        }

        private static System.Collections.Generic.IEnumerable<Element> All(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(All));

        [Fact]
        public void PopupAnswersTheValueEnteredOnceValid()
        {
            IoC.Instance.Resolve<IRegistryService>().TrySetValue("EulaVersion", 1);
            var app = FormsHost.OnMainThread(() => new Rendarel.UI.App());
            Assert.True(WaitFor(() => Shown() is ConnectionView));

            var answer = IoC.Instance.Resolve<IPopupService>().RequestInput(
                new DialogInputSettings("Device name", "Name", "old", value => value.Length > 3 ? null : "Too short"));
            Assert.True(WaitFor(() => app.MainPage.Navigation.ModalStack.Count == 1));
            var popup = FormsHost.OnMainThread(() => app.MainPage.Navigation.ModalStack.Last());
            var entry = FormsHost.OnMainThread(() => All(popup).OfType<Entry>().Single());
            var ok = FormsHost.OnMainThread(() => All(popup).OfType<Button>().First());

            FormsHost.OnMainThread(() => { entry.Text = "new"; ((IButtonController)ok).SendClicked(); });
            Assert.True(WaitFor(() => All(popup).OfType<Label>().Any(label => label.Text == "Too short" && label.IsVisible)));
            Assert.False(answer.IsCompleted);

            FormsHost.OnMainThread(() => { entry.Text = "Boiler"; ((IButtonController)ok).SendClicked(); });
            Assert.Equal("Boiler", answer.Result);
            Assert.True(WaitFor(() => app.MainPage.Navigation.ModalStack.Count == 0));
        }

        [Fact]
        public void ParameterDialogShowsTheValueAndWritesItBackWhole()
        {
            IoC.Instance.Register<ObvaVex.Commissioning.ViewModels.WorkspaceDesignerViewModel, MobileWorkspace>(true);
            var delay = new Parameter(new ParameterData("Delay") { DataKind = ObvaVex.Targeting.DataKind.TIME }) { Value = "1d2h30m" };

            var dialog = new CustomParameterDialogViewModel(delay, new ManualResetEvent(false));
            Assert.Equal((2, 30, 0), (dialog.ValueHourPosition, dialog.ValueMinutePosition, dialog.ValueSecondPosition));
            dialog.Hour = "03";
            dialog.SetVariableFromView();
            Assert.True(WaitFor(() => delay.Value == "1d3h30m"), delay.Value);
            delay.Value = "45s";
            Assert.Equal(45, new CustomParameterDialogViewModel(delay, new ManualResetEvent(false)).ValueSecondPosition);

            // A multistate value that none of its states names is written back as it is
            Directory.CreateDirectory(appFolder);
            File.WriteAllText(Path.Combine(appFolder, "vars.csv"), "Mode;Modes\n");
            File.WriteAllText(Path.Combine(appFolder, "enums.csv"), "Modes;0;Off\nModes;1;On\n");
            IoC.Instance.Resolve<ObvaVex.Commissioning.Services.MultistateService>().Load(appFolder);
            var mode = new Parameter(new ParameterData("Mode") { DataKind = ObvaVex.Targeting.DataKind.INT }) { Value = "5" };
            new CustomParameterDialogViewModel(mode, new ManualResetEvent(false)).SetVariableFromView();
            Assert.Equal("5", mode.Value);
        }

        [Fact]
        public void YesNoQuestionCanBeAnsweredYes()
        {
            IoC.Instance.Resolve<IRegistryService>().TrySetValue("EulaVersion", 1);
            var app = FormsHost.OnMainThread(() => new Rendarel.UI.App());
            Assert.True(WaitFor(() => Shown() is ConnectionView));

            // As the device-info export asks whether to share the position, through the platform's dialog service
            IoC.Instance.Register<IDialogService, ObvaVex.Commissioning.Mobile.Droid.DroidDialogService>(true);
            var answer = System.Threading.Tasks.Task.Run(() => IoC.Instance.Resolve<IDialogService>().ShowMessage(
                new DialogMessageSettings("Share the position?", null, DialogMessageType.YESNO, DialogButton.OK)));
            Assert.True(WaitFor(() => app.MainPage.Navigation.ModalStack.Count == 1));
            var popup = FormsHost.OnMainThread(() => app.MainPage.Navigation.ModalStack.Last());
            var yes = FormsHost.OnMainThread(() => All(popup).OfType<Button>().FirstOrDefault(button => button.IsVisible && button.Text == ObvaVex.Commissioning.Mobile.Resources.ApplicaStrings.Yes));
            Assert.NotNull(yes);

            FormsHost.OnMainThread(() => ((IButtonController)yes).SendClicked());
            Assert.Equal(DialogResult.Y, answer.Result);
        }
    }
}
