/*
 * Storage contract for LogItem records. Device checks, removal of old items, deletion of the whole
 * database and the version lookup are synchronous, while saves, deletes and queries return Tasks.
 * The period query takes a device UUID with nullable UTC start and end bounds.
 */
using ObvaVex.Commissioning.BusinessModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ObvaVex.Commissioning.Mobile.Services.Contracts
{
    public interface ILogsDbService
    {
        bool HasLogsForDevice(string deviceUUID);
        bool DeleteOldItems();
        bool DeleteDB();
        int GetDBVersion();

        Task<int> SaveItemAsync(LogItem item);
        Task<int> SaveItemsAsync(IEnumerable<LogItem> item);
        Task<int> DeleteItemAsync(LogItem item);
        Task<int> CleanDBAsync();
        Task<List<LogItem>> GetItemsAsync();
        Task<List<LogItem>> GetItemsForDeviceAsync(string deviceUUID);
        Task<List<LogItem>> GetItemsForDeviceForPeriodAsync(string deviceUUID, DateTime? startTimeUtc, DateTime? endTimeUtc);
    }
}
