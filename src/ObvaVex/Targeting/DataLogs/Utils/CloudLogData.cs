/*
 * Flattens a parsed log into name, timestamp and value arrays for JSON export, with one
 * CloudLoggedVariable per logged variable.
 */
using System.Linq;
using ObvaVex.Targeting.DataLogs;
using ObvaVex.Utils;

namespace ObvaVex.Targeting.DataLogs.Utils
{
    public class CloudLogData
    {
        public ulong ID { get; }
        public LogKind Kind { get; }
        public string Name { get; }
        public string[] TimeStamps { get; }
        public CloudLoggedVariable[] Variables { get; }

        public CloudLogData( BaseDataLog log )
        {
            // A null log leaves every property at its default: ID 0, Kind Periodic, Name and
            // arrays null.
            if( log == null )
                return;

            ID = log.ID;
            Kind = log.Kind;
            Name = log.Name;

            // TimeStamps are equal for all the variables, so I take the ones of the first variable
            var first = log.Variables.FirstOrDefault();
            // With no variables TimeStamps is null, while Variables becomes an empty array.
            TimeStamps = first?.Samples.Select( sample => sample.DateTimeUTC ).ToArray();

            Variables = log.Variables.Select( variable => new CloudLoggedVariable( variable ) ).ToArray();
        }
    }

    public class CloudLoggedVariable
    {
        public string Name { get; }
        public object[] Values { get; }

        public CloudLoggedVariable( LoggedVariable variable )
        {
            Name = variable.Name;

            // Values keep sample order, lining up with TimeStamps by position.
            Values = variable.Samples.Select( sample => sample.Value ).ToArray();
        }
    }
}
