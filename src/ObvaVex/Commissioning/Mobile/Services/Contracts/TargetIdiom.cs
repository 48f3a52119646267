namespace ObvaVex.Commissioning.Mobile.Services.Contracts
{
    // Defines information about the device that the code is running on. This will determine if the device is a phone, tablet, desktop, TV, watch, etc.
    // See https://docs.microsoft.com/en-us/dotnet/api/xamarin.essentials.deviceidiom for more details.
    public enum TargetIdiom
    {
        // The running device type can not be determined.
        Unsupported = 0,
        // The running device is running on a phone.
        Phone = 1,
        // The running device is running on a tablet.
        Tablet = 2,
        // The running device is some sort of desktop computer.
        Desktop = 3,
        // The running device is a TV.
        TV = 4,
        // The running device is a smart watch.
        Watch = 5
    }

}
