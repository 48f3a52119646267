/*
 * Extends the standard unhandled-exception arguments with optional extra text lines.
 * LogFileGenerator writes these under a "More Details" heading and treats null as none.
 */
using System;

namespace ObvaVex.Mobile.Helpers
{
    public class DetailedUnhandledExceptionEventArgs : UnhandledExceptionEventArgs
    {
        public string[] MoreDetails { get; set; }

        public DetailedUnhandledExceptionEventArgs(object exception, bool isTerminating, string[] moreDetails = null)
            : base(exception, isTerminating)
        {            
            MoreDetails = moreDetails;
        }
    }
}
