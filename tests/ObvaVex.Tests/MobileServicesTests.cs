using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using ObvaVex.Commissioning;
using ObvaVex.Commissioning.Mobile.Services;
using ObvaVex.Commissioning.Mobile.Services.Contracts;
using ObvaVex.Commissioning.Mobile.Utils;
using ObvaVex.Targeting;
using Xunit;

namespace ObvaVex.Tests
{
    /// <summary>
    /// The log jobs of the mobile app: device logs cached in the SQLite log database (logCache.db under the
    /// databases folder), read back by device and period, aged out after 6 months and exported to xlsx; the
    /// app's settings kept across restarts.
    /// </summary>
    [Collection("IoC")]
    public class MobileServicesTests : IDisposable
    {
        private readonly string appFolder = Path.Combine(Path.GetTempPath(), "obvavex-logs-" + Guid.NewGuid().ToString("N"));
        private readonly CultureInfo uiCulture = CultureInfo.DefaultThreadCurrentUICulture;

        public MobileServicesTests()
        {
            IoC.Reset();
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.GetCultureInfo("en-US");
            CommissioningConstants.ApplicationDir = appFolder;
        }

        public void Dispose()
        {
            IoC.Reset();
            CultureInfo.DefaultThreadCurrentUICulture = uiCulture;
            CommissioningConstants.ApplicationDir = null;
            if (Directory.Exists(appFolder))
                Directory.Delete(appFolder, true);
        }

        private static LogItem Log(string device, DateTime date, string name, long value)
        {
            return new LogItem(date, new ValueUnion(value), DataKind.DINT, null, null) { DeviceUUID = device, VarName = name, LogId = "1", LogName = "Periodic" };
        }

        [Fact]
        public void LogsAreCachedAndReadBackByDeviceAndPeriod()
        {
            ILogsDbService db = new LogsDatabase();
            var start = new DateTime(2026, 3, 1, 10, 0, 0, DateTimeKind.Utc);
            var logs = Enumerable.Range(0, 5).Select(i => Log("0x01", start.AddMinutes(i).AddMilliseconds(250), "Temp", 200 + i)).ToList();
            logs.Add(Log("0x02", start, "Temp", -7));

            Assert.Equal(6, db.SaveItemsAsync(logs).Result);
            Assert.True(File.Exists(Path.Combine(CommissioningConstants.DatabasesDir, "logCache.db")));
            Assert.True(db.HasLogsForDevice("0x01"));
            Assert.False(db.HasLogsForDevice("0x03"));

            var other = Assert.Single(db.GetItemsForDeviceAsync("0x02").Result);
            Assert.Equal(-7, other.Value.Value.DINT);
            Assert.Equal(DataKind.DINT, other.DataKind);
            var first = new LogsDatabase().GetItemsForDeviceAsync("0x01").Result.OrderBy(l => l.EpochSec).First();
            Assert.Equal(start.AddMilliseconds(250).Ticks, first.Date.Ticks);
            Assert.Equal("200", first.TextValue);

            // both bounds exclusive, in whole seconds: minutes 1..3 fall between minute 0 and minute 4
            var period = db.GetItemsForDeviceForPeriodAsync("0x01", start.AddSeconds(1), start.AddMinutes(4)).Result;
            Assert.Equal(new long[] { 201, 202, 203 }, period.Select(l => (long)l.Value.Value.DINT).OrderBy(v => v));
            Assert.Equal(5, db.GetItemsForDeviceForPeriodAsync("0x01", null, null).Result.Count);
        }

        [Fact]
        public void SavingAStoredLogUpdatesItsRow()
        {
            ILogsDbService db = new LogsDatabase();
            var log = Log("0x01", DateTime.UtcNow, "Temp", 5);
            db.SaveItemAsync(log).Wait();
            log.LogName = "Event";
            db.SaveItemAsync(log).Wait();

            Assert.Equal("Event", Assert.Single(db.GetItemsAsync().Result).LogName);
            db.CleanDBAsync().Wait();
            Assert.False(db.HasLogsForDevice("0x01"));
        }

        [Fact]
        public void DeleteOldItemsDropsLogsOlderThanSixMonths()
        {
            ILogsDbService db = new LogsDatabase();
            var now = DateTime.UtcNow;
            db.SaveItemsAsync(new[] { Log("0x01", now.AddMonths(-7), "Old", 1), Log("0x01", now.AddMonths(-5), "Recent", 2), Log("0x01", now, "New", 3) }).Wait();

            Assert.True(db.DeleteOldItems());

            Assert.Equal(new[] { "New", "Recent" }, db.GetItemsAsync().Result.Select(l => l.VarName).OrderBy(n => n));
        }

        [Fact]
        public void LogsAreExportedToXlsxOneRowPerTimestamp()
        {
            var start = new DateTime(2026, 3, 1, 10, 0, 0, DateTimeKind.Utc);
            var groups = Enumerable.Range(0, 3).Select(i => new LogsForTimestamp
            {
                Timestamp = start.AddMinutes(i),
                TimestampString = "t" + i,
                AssociatedLogs = new List<LogItem> { Log("0x01", start.AddMinutes(i), "Temp", 20 + i), Log("0x01", start.AddMinutes(i), "Fan", i) }
            }).ToList();
            string path = Path.Combine(appFolder, "logs.xlsx");
            Directory.CreateDirectory(appFolder);

            ExcelUtils.WriteTwoWayTable(path, groups, new Dictionary<string, string> { { "Temp", "Supply temperature" }, { "Fan", " " } });

            using (var workbook = new XLWorkbook(path))
            {
                var sheet = workbook.Worksheet("Sheet1");
                Assert.Equal(4, sheet.LastRowUsed().RowNumber());
                Assert.Equal(new[] { "Temp - Supply temperature", "Fan" }, new[] { sheet.Cell(1, 2).GetString(), sheet.Cell(1, 3).GetString() });
                Assert.Equal(groups[0].AssociatedLogs[0].TimeStampString, sheet.Cell(2, 1).GetString());
                Assert.Equal(new[] { "20", "0" }, new[] { sheet.Cell(2, 2).GetString(), sheet.Cell(2, 3).GetString() });
                Assert.Equal(new[] { "t2", "22", "2" }, new[] { sheet.Cell(4, 1).GetString(), sheet.Cell(4, 2).GetString(), sheet.Cell(4, 3).GetString() });
            }
            Assert.Throws<ArgumentException>(() => ExcelUtils.WriteTwoWayTable(path, new List<LogsForTimestamp>(), new Dictionary<string, string>()));
        }

        [Fact]
        public void SettingsAreKeptAcrossRestarts()
        {
            string key = "MobileServicesTests-" + Guid.NewGuid().ToString("N");
            Assert.True(new MobileSettingsService().TrySetValue(key, 42));

            var settings = new MobileSettingsService();
            Assert.True(settings.TryGetValue(key, out int value, 0));
            Assert.Equal(42, value);
            Assert.True(settings.Remove(key));
            Assert.False(new MobileSettingsService().TryGetValue(key, out value, -1));
        }
    }
}
