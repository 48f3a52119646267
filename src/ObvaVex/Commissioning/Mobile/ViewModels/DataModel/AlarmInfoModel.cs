using System;
using ObvaVex.Commissioning.Utils;
using Xamarin.Forms;

namespace ObvaVex.Commissioning.Mobile.ViewModels.DataModel
{
    /// <summary>
    /// Defines the <see cref="AlarmInfoModel" />
    /// </summary>
    public class AlarmInfoModel
    {
        /// <summary>
        /// Gets or sets the AlarmCode
        /// </summary>
        public string AlarmCode { get; set; }

        /// <summary>
        /// Gets or sets the AlarmName
        /// </summary>
        public string AlarmName { get; set; }

        /// <summary>
        /// Gets or sets the Description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the DateTimeStart
        /// </summary>
        public DateTime? DateTimeStart { get; set; }

        /// <summary>
        /// Gets or sets the DateTimeEnd
        /// </summary>
        public DateTime? DateTimeEnd { get; set; }

        /// <summary>
        /// Gets the DateTimeStartText
        /// </summary>
        public string DateTimeStartText => DateTimeStart?.ToString(DateUtils.DateTimeFormat) ?? string.Empty;

        /// <summary>
        /// Gets the DateTimeEndText
        /// </summary>
        public string DateTimeEndText => DateTimeEnd?.ToString(DateUtils.DateTimeFormat) ?? string.Empty;

        /// <summary>
        /// Gets the DateTimeStartTextLineBreak
        /// </summary>
        public string DateTimeStartTextLineBreak => DateUtils.LineBreak(DateTimeStart?.ToString(DateUtils.DateTimeFormat) ?? string.Empty);

        /// <summary>
        /// Gets the DateTimeEndTextLineBreak
        /// </summary>
        public string DateTimeEndTextLineBreak => DateUtils.LineBreak(DateTimeEnd?.ToString(DateUtils.DateTimeFormat) ?? string.Empty);

        /// <summary>
        /// Gets or sets a value indicating whether IsActive
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Gets a value indicating whether ShowName
        /// </summary>
        public bool ShowName => !string.IsNullOrWhiteSpace(AlarmName);
    }
}
