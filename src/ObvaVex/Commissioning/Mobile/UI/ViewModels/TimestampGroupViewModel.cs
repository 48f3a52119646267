/*
 * Presents a TimestampGroup as a list of its LogItems, with the group's timestamp as local-time
 * text and its description for headers.
 */
using ObvaVex.Commissioning.Mobile.Services;
using ObvaVex.Commissioning.Utils;
using ObvaVex.Targeting;
using ObvaVex.Utils;
using System;
using System.Collections.Generic;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    public class TimestampGroupViewModel : List<LogItem>
    {
        TimestampGroup timestampLogSamples;
        public string TimestampString => (timestampLogSamples?.Timestamp.ToLocalTime().ToString(DateUtils.DateTimeFormat ) ?? "");
        public string ElementDescription => timestampLogSamples?.LogDescription;
        public DateTime? TimeStamp => timestampLogSamples?.Timestamp;

        /// <summary>
        /// logSamples must not be null. Its AssociatedLogs items are copied once, so later changes
        /// to that collection are not reflected here.
        /// </summary>
        public TimestampGroupViewModel(TimestampGroup logSamples)
        {
            AddRange(logSamples.AssociatedLogs);
            timestampLogSamples = logSamples;
        }
    }
}
