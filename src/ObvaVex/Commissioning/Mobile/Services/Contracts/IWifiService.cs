/*
 * Wi-Fi state with property change notifications, plus a call that opens settings and a connection
 * check.
 */
using System.ComponentModel;

namespace ObvaVex.Commissioning.Mobile.Services.Contracts
{
    public interface IWifiService : INotifyPropertyChanging, INotifyPropertyChanged
    {
        bool IsWifiEnabled { get; }
        void NavigateToSettings();
        bool IsWifiConnected();
    }
}
