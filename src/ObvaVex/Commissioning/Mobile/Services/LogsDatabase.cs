/*
 * Caches device log samples in a local SQLite file through SQLite-net. LogItem is the stored row.
 * It persists the time as EpochSec plus a sub-second Ticks, the value as text, the data kind as DK
 * and the unit as UoMString. The typed base properties are marked Ignore and rebuilt from those
 * columns. LogsForTimestamp groups the LogItems that share a timestamp for spreadsheet export.
 * LogsDatabase opens the table in its constructor and offers queries, saves and deletes; its
 * synchronous methods block on the async calls.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.IO;
using System.Threading.Tasks;
using SQLite;
using Pribero.Compiler.DataModel;
using ObvaVex.Services;
using ObvaVex.Mobile.Services.Contracts;
using ObvaVex.Commissioning.Services;
using ObvaVex.Targeting;
using ObvaVex.Utils;

namespace ObvaVex.Commissioning.Mobile.Services
{
    /// <summary>
    /// ExcelUtils reads the first group's AssociatedLogs as the column layout, so every group must
    /// hold the same variables in the same order.
    /// </summary>
    public class LogsForTimestamp
    {
        public DateTime Timestamp { get; set; }

        public string TimestampString { get; set; }

        public List<LogItem> AssociatedLogs { get; set; } = new List<LogItem>();
    }

    public class LogItem : Contracts.BaseDataPresentationItem
    {
        /// <summary>
        /// Resolved from IoC on first use and then cached for this item.
        /// </summary>
        MultistateService multistateService;

        public MultistateService MultistateService
        {
            get
            {
                return multistateService ?? (multistateService = (ObvaVex.IoC.Instance.Resolve<MultistateService>()));
            }
        }

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public int LogType { get; set; }

        /// <summary>
        /// Both time setters rebuild date from epochSec and ticks together. SQLite-net can
        /// therefore fill these columns in either order and still yield the same date.
        /// </summary>
        public uint EpochSec
        {
            get => epochSec;
            set
            {
                epochSec = value;
                this.date = DateAndTime.MinValue.AddSeconds( epochSec ).AddTicks( ticks );
            }
        }

        // Current UPDATE to Logs DATABASE VERSION: 4

        private uint epochSec;
        /// <summary>
        /// Holds only the part of a second below one second, from 0 to 9,999,999 ticks.
        /// </summary>
        private long ticks;

        /// <summary>
        /// The column is nullable, so rows without a value read as 0 ticks.
        /// </summary>
        public long? Ticks
        {
            get => ticks;
            set
            {
                ticks = value.GetValueOrDefault();
                this.date = DateAndTime.MinValue.AddSeconds( epochSec ).AddTicks( ticks );
            }
        }

        /// <summary>
        /// Derived from the stored columns and never stored itself.
        /// </summary>
        private DateTime date = DateAndTime.MinValue;
        [Ignore]
        public override DateTime Date
        {
            get
            {
                return date;
            }
            // Splits the date into whole seconds and the leftover ticks. For example, a time
            // ending in .25 seconds stores 2,500,000 ticks.
            set
            {
                date = value;
                epochSec = (uint)DateAndTime.ToSeconds( date );
                ticks = date.Ticks % 10000000;
            }
        }

        public string TimeStampString => this.LocalDate.ToString( ObvaVex.Commissioning.Utils.DateUtils.DateTimeFormat );

        public string VarName { get; set; }

        [Ignore]
        public string Label { get; set; }

        /// <summary>
        /// The unit is shown only for variables without a multistate mapping.
        /// </summary>
        public bool ShowUoMString { get => !this.MultistateService.HasMultistate( VarName ); }

        /// <summary>
        /// Multistate variables show the enum text for the value's LINT form, or for an empty
        /// string when the text fails to parse. UFix32 and SFix32 show one decimal, and other kinds
        /// are rounded to a whole number.
        /// </summary>
        public string ConvertedTextValue
        {
            get
            {
                if( this.MultistateService.HasMultistate( VarName ) )
                {
                    return this.MultistateService.GetEnumFromValue( VarName, Value?.LINT.ToString() ?? string.Empty, this.DataKind );
                }

                switch( this.DataKind )
                {
                    case DataKind.UFix32:
                    case DataKind.SFix32:
                        return $"{ConvertedDoubleValue:F1}";

                    default:
                        return $"{ConvertedDoubleValue:F0}";
                }
            }
        }

        public string TextValue { get; set; }

        [Ignore]
        public override ValueUnion? Value
        {
            get
            {
                // Parsed again from TextValue on every read; a parse error yields null.
                if( !string.IsNullOrWhiteSpace( DataTypeConverter.TryParseValue( TextValue, DataKind, out var converedValue ) ) )
                {
                    return null;
                }
                return converedValue;
            }
        }

        /// <summary>
        /// A purely numeric string is stored as an ISAI unit code; anything else is parsed as a
        /// UnitOfMeasure. Setting one clears the other, so "12" sets ISAI_UoM to 12 and UoM to
        /// null.
        /// </summary>
        public string UoMString
        {
            get
            {
                return ISAI_UoM.HasValue ? ( (ulong)ISAI_UoM ).ToString() : UoM?.Id;
            }
            set
            {
                if( ulong.TryParse( value, out ulong valueUnit ) )
                {
                    ISAI_UoM = (ISAI_VarUoMT)( valueUnit );
                    UoM = null;
                }
                else
                {
                    UoM = UnitOfMeasure.Parse( value );
                    ISAI_UoM = null;
                }
            }
        }

        [Ignore]
        public override UnitOfMeasure UoM { get => base.UoM; set => base.UoM = value; }

        [Ignore]
        public override ISAI_VarUoMT? ISAI_UoM { get => base.ISAI_UoM; set => base.ISAI_UoM = value; }

        /// <summary>
        /// Persists DataKind as its underlying uint value.
        /// </summary>
        public uint DK
        {
            get
            {
                return (uint)DataKind;
            }
            set
            {
                DataKind = (DataKind)value;
            }
        }

        [Ignore]
        public override DataKind DataKind { get => base.DataKind; set => base.DataKind = value; }

        public string DeviceUUID { get; set; }

        public string LogId { get; set; }

        public string LogName { get; set; }

        /// <summary>
        /// SQLite-net needs this parameterless constructor to build rows it reads.
        /// </summary>
        public LogItem() : base( default( DateTime ), default( ValueUnion? ), default( DataKind ), null, default( ISAI_VarUoMT? ) ) { }

        public LogItem( DateTime date, ValueUnion? value, DataKind dataKind, UnitOfMeasure uom, ISAI_VarUoMT? isai_uom )
             : base( date, value, dataKind, uom, isai_uom )
        {
            // Stores the value's text form for the TextValue column, or null when there is no
            // value.
            this.TextValue = value.HasValue ? value.Value.ToText( this.DataKind ) : null;
        }
    }

    public class LogsDatabase : Contracts.ILogsDbService
    {
        readonly string dbPath;
        readonly SQLiteAsyncConnection database;

        /// <summary>
        /// Reports the schema version of the LogItem rows.
        /// </summary>
        public int GetDBVersion()
        {
            return 4;
        }
        /// <summary>
        /// Creates the databases folder, opens logCache.db and creates the LogItem table, blocking
        /// until done. Exceptions are swallowed, and if opening fails the connection stays null.
        /// </summary>
        public LogsDatabase()
        {
            try
            {
                Directory.CreateDirectory( CommissioningConstants.DatabasesDir );
                dbPath = ObvaVex.Utils.PathUtils.Combine( CommissioningConstants.DatabasesDir, "logCache.db" );
                database = new SQLiteAsyncConnection( dbPath );
                // SQLite-net creates the table if it is missing, or adds any new columns if it
                // already exists.
                database.CreateTableAsync<LogItem>().Wait();
            }
            catch( Exception )
            {
            }
        }

        /// <summary>
        /// Determines whether there are any logs stored for a given device (UUID).
        /// </summary>
        /// <returns><c>true</c> if there are any logs stored for a given device (UUID); otherwise, <c>false</c>.</returns>
        /// <param name="deviceUUID">Device uui.</param>
        public bool HasLogsForDevice( string deviceUUID )
        {
            // Blocks on the async query and stops at the first matching row.
            return database.Table<LogItem>().FirstOrDefaultAsync( l => l.DeviceUUID == deviceUUID ).GetAwaiter().GetResult() != null;
        }

        /// <summary>
        /// Deletes the data older than <c>6 months</c>.
        /// </summary>
        /// <returns><c>true</c>, if oldest selected data log was deleted, <c>false</c> otherwise.</returns>
        public bool DeleteOldItems()
        {
            // Loads every row, then deletes old ones one at a time. A failure returns false, and
            // rows deleted before it stay deleted.
            try
            {
                // Saved DBLogs are older than 6 months
                GetItemsAsync().GetAwaiter().GetResult().Where( dbLog => dbLog.Date < DateTime.UtcNow.AddMonths( -6 ) ).ForEach( item =>
                {
                    DeleteItemAsync( item ).GetAwaiter().GetResult();
                } );

                return true;
            }
            catch
            {
                return false;
            }
        }

        public async Task<List<LogItem>> GetItemsAsync()
        {
            return await database.Table<LogItem>().ToListAsync();
        }

        public async Task<List<LogItem>> GetItemsForDeviceAsync( string deviceUUID )
        {
            return await database.Table<LogItem>().Where( log => log.DeviceUUID == deviceUUID ).ToListAsync();
        }

        /// <summary>
        /// Both bounds are exclusive and compared in whole seconds since DateAndTime.MinValue.
        /// Convert.ToUInt32 rounds to the nearest second and throws for times outside the uint
        /// range. For example, a start equal to a row's second excludes that row.
        /// </summary>
        public async Task<List<LogItem>> GetItemsForDeviceForPeriodAsync( string deviceUUID, DateTime? startTimeUtc, DateTime? endTimeUtc )
        {
            var q = database.Table<LogItem>().Where( log => log.DeviceUUID == deviceUUID );
            if( startTimeUtc != null )
            {
                uint startEpoch = Convert.ToUInt32( ( startTimeUtc.Value - DateAndTime.MinValue ).TotalSeconds );
                q = q.Where( l => startEpoch < l.EpochSec );
            }

            if( endTimeUtc != null )
            {
                uint endEpoch = Convert.ToUInt32( ( endTimeUtc.Value - DateAndTime.MinValue ).TotalSeconds );
                q = q.Where( l => l.EpochSec < endEpoch );
            }

            return await q.ToListAsync();
        }

        public async Task<int> SaveItemsAsync( IEnumerable<LogItem> items )
        {
            // Inserts all items in a single transaction, so they are either all saved or none are.
            // Returns the number of rows inserted.
            return await database.InsertAllAsync( items, runInTransaction: true );
        }

        public async Task<int> SaveItemAsync( LogItem item )
        {
            // Id is 0 until the auto-increment key is assigned on insert, so a nonzero Id means
            // the row already exists and is updated.
            if( item.Id != 0 )
            {
                return await database.UpdateAsync( item );
            }
            else
            {
                return await database.InsertAsync( item );
            }
        }

        public async Task<int> DeleteItemAsync( LogItem item )
        {
            // Deletes the row matching the item's primary key.
            return await database.DeleteAsync( item );
        }

        public async Task<int> CleanDBAsync()
        {
            // Removes every row but keeps the table.
            return await database.DeleteAllAsync<LogItem>();
        }

        public bool DeleteDB()
        {
            try
            {
                // Blocks until the drop completes; any failure reaches the catch and returns
                // false.
                database.DropTableAsync<LogItem>().GetAwaiter().GetResult();
                return true;
            }
            catch( Exception )
            {
                return false;
            }
        }


    }
}
