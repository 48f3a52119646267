/*
 * Edits one Parameter in a dialog. The constructor reads the parameter's current value and picks
 * one editor mode from its data kind: numeric, time, date, date-time, duration, boolean, text or
 * multistate select. It then parses the value into the matching picker state. SetVariableFromView
 * goes the other way: it formats the edited state into a string according to the same mode flags
 * and passes that string to the workspace. SelectContentType sets those flags, so the view's
 * layout and the write-back format both follow from it.
 */
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Mobile.Services;
using ObvaVex.Commissioning.Mobile.ViewModels.DataModel;
using ObvaVex.Commissioning.Services;
using ObvaVex.Commissioning.Utils;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Components.Commands;
using ObvaVex.Components.Entities;
using ObvaVex.Targeting;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Input;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
	public class CustomParameterDialogViewModel : NotificableEntity
	{
		/// <summary>
		/// Resolved when the dialog is created; the explicit cast throws if the registered
		/// workspace is not a MobileWorkspace.
		/// </summary>
		private MobileWorkspace mobileWorkspace = (MobileWorkspace)IoC.Instance.Resolve<WorkspaceDesignerViewModel>();
		private MultistateService multistateService;
		/// <summary>
		/// Resolved on first use and cached for the dialog's lifetime.
		/// </summary>
		public MultistateService MultistateService => multistateService ?? (multistateService = IoC.Instance.Resolve<MultistateService>());

		private string value;
		private bool errorExists;
		private string error;
		private List<CustomItem> valueList;
		private int valuePosition;
		private string okButtonText = RendarelStrings.Ok;
		private string cancelButtonText = RendarelStrings.Cancel;
		private int valueHourPosition;
		private int valueMinutePosition;
		private int valueSecondPosition;
		private List<string> hourList = new List<string>();
		private List<string> minuteList = new List<string>();
		private List<string> secondList = new List<string>();
		private string hour;
		private string minute;
		private string second;
		private bool isDate;
		private bool isTime;
		private DateTime valueDate = DateTime.Now;
		private TimeSpan valueTime;
		private DelegateCommand<CustomItem> tapCommand;

		public bool IsReadOnly { get; set; }
		public bool IsNotReadOnly { get; set; }
		public string Title => Parameter.Name ?? string.Empty;
		public string Description => Parameter.Description ?? string.Empty;

		public string Value
		{
            get => value ?? string.Empty;
			set
			{
				// The extra notification is raised only when SetProperty reports that the stored
				// value changed.
				if (SetProperty(ref this.value, value))
				{
					OnPropertyChanged(nameof(Value));
				}
			}
		}
        public OptionAdapter Options { get; set; }

        public Parameter Parameter { get; set; }
		public ManualResetEvent ManualResetEvent { get; }
        public bool IsMinMax { get; set; }

		/// <summary>
		/// Empty unless Limits has text; otherwise min and max are joined as, for example,
		/// "0..100".
		/// </summary>
		public string MinMax => string.IsNullOrWhiteSpace(Parameter?.Limits) ? string.Empty : Parameter?.Min?.Value + ".." + Parameter?.Max?.Value;
		public bool IsNumeric { get; set; }
		public bool IsKeyboardAvailable { get; set; }
		public string UoM => Parameter.UoMSymbol ?? string.Empty;

		public bool ErrorExists
		{
			get => errorExists;
			set
			{
				if (SetProperty(ref errorExists, value))
				{
					OnPropertyChanged(nameof(ErrorExists));
				}
			}
		}
        public string Error
        {
            get => error ?? string.Empty;
            set
			{
				if (SetProperty(ref error, value))
				{
					OnPropertyChanged(nameof(Error));
				}
            }
        }

        public bool IsSelect { get; set; }
        public string MultistateValue => Parameter.MultistateValue ?? string.Empty;
        public List<CustomItem> ValueList
        {
			// Returns a new empty list when nothing is assigned, so items must be added only after
			// ValueList has been assigned, as the constructor does.
			get => valueList ?? new List<CustomItem>();
			set
			{
				if (SetProperty(ref valueList, value))
				{
					OnPropertyChanged(nameof(ValueList));
				}
			}
        }
		public int ValuePosition
		{
			get => valuePosition;
			set
			{
				if (SetProperty(ref valuePosition, value))
				{
					OnPropertyChanged(nameof(ValuePosition));
				}
			}
        }

        public string OkButtonText
        {
            get => okButtonText;
            set
			{
				if (SetProperty(ref okButtonText, value))
				{
					OnPropertyChanged(nameof(OkButtonText));
				}
            }
        }

        public string CancelButtonText 
        {
            get => cancelButtonText;
            set
			{
				if (SetProperty(ref cancelButtonText, value))
				{
					OnPropertyChanged(nameof(CancelButtonText));
				}
			}
        }

        public bool IsBool { get; set; }
        public bool IsText { get; set; }
        public string PlaceholderTextLabel => RendarelStrings.InsertText;

        public bool IsDuration { get; set; }
		/// <summary>
		/// Parses Value again on every read. On success it formats the duration as unpadded
		/// days:hours:minutes:seconds and splits it, so 1 day 2 h 5 min 30 s gives
		/// ["1","2","5","30"]; milliseconds are dropped. On failure it yields four nulls.
		/// </summary>
		private string[] durationArray => Duration.TryParse(Value, out Duration duration) ? TimeSpan.FromMilliseconds(duration.TotalMilliseconds).ToString(@"d\:h\:m\:s").Split(':') : new string[4];

		public int ValueHourPosition
		{
			get => valueHourPosition;
			set
			{
				if (SetProperty(ref valueHourPosition, value))
				{
					OnPropertyChanged(nameof(ValueHourPosition));
				}
			}
		}

		public int ValueMinutePosition
		{
			get => valueMinutePosition;
			set
			{
				if (SetProperty(ref valueMinutePosition, value))
				{
					OnPropertyChanged(nameof(ValueMinutePosition));
				}
			}
		}

		public int ValueSecondPosition
		{
			get => valueSecondPosition;
			set
			{
				if (SetProperty(ref valueSecondPosition, value))
				{
					OnPropertyChanged(nameof(ValueSecondPosition));
				}
			}
		}

		public string Hour
		{
			get
			{
				string hourDuration = null;
				// Pads a single digit to two characters ("5" becomes "05") so the text matches an
				// entry in HourList. A value set by the view wins over the parsed one, and "00" is
				// used when Value does not parse.
				if (durationArray[1] != null && Convert.ToInt16(durationArray[1]) < 10)
				{
					hourDuration = "0" + durationArray[1];
				}
				else
				{
					hourDuration = durationArray[1];
				}
				return hour ?? hourDuration ?? "00";
			}
			set
			{
				if (SetProperty(ref hour, value))
				{
					OnPropertyChanged(nameof(Hour));
				}
			}
		}

		public string Minute
		{
			get
			{
				string minuteDuration = null;
				// Same padding and fallback as Hour, for the minutes part.
				if (durationArray[2] != null && Convert.ToInt16(durationArray[2]) < 10)
				{
					minuteDuration = "0" + durationArray[2];
				}
                else
				{
					minuteDuration = durationArray[2];
				}
                return minute ?? minuteDuration ?? "00";
            }
			set
			{
				if (SetProperty(ref minute, value))
				{
					OnPropertyChanged(nameof(Minute));
				}
			}
		}

		public string Second
		{
			get
			{
				string secondDuration = null;
				// Same padding and fallback as Hour, for the seconds part.
				if (durationArray[3] != null && Convert.ToInt16(durationArray[3]) < 10)
				{
					secondDuration = "0" + durationArray[3];
				}
				else
				{
					secondDuration = durationArray[3];
				}
                return second ?? secondDuration ?? "00";
            }
			set
			{
				if (SetProperty(ref second, value))
				{
					OnPropertyChanged(nameof(Second));
				}
			}
		}

		public List<string> HourList => hourList;
		public List<string> MinuteList => minuteList;
		public List<string> SecondList => secondList;

		public bool IsDate
		{
			get => isDate;
			set
			{
				if (SetProperty(ref isDate, value))
				{
					OnPropertyChanged(nameof(IsDate));
				}
			}
		}

		public bool IsTime
		{
			get => isTime;
			set
			{
				if (SetProperty(ref isTime, value))
				{
					OnPropertyChanged(nameof(IsTime));
				}
			}
		}

		public bool IsDateTime { get; set; }

		public DateTime ValueDate
		{
			get => valueDate;
			set
			{
				if (SetProperty(ref valueDate, value))
				{
					OnPropertyChanged(nameof(ValueDate));
				}
			}
		}

		public TimeSpan ValueTime 
		{ 
			get => valueTime; 
			set
			{
				if (SetProperty(ref valueTime, value))
				{
					OnPropertyChanged(nameof(ValueTime));
				}
			}
		}

		/// <summary>
		/// One command instance is shared by every CustomItem, so a tap on any item reaches
		/// ExecuteTap with that item.
		/// </summary>
		public ICommand TapCommand => tapCommand ?? (tapCommand = new DelegateCommand<CustomItem>(ExecuteTap));

        /// <summary>
        /// One option of a multistate parameter as shown in the selection list.
        /// </summary>
        public class CustomItem : NotificableEntity
        {
			private bool isSelected;

            public string Text { get; set; }
            public bool IsSelected
            {
                get => isSelected;
                set => SetProperty(ref isSelected, value);
            }
            public ICommand TapCommand { get; set; }
        }

        public CustomParameterDialogViewModel(Parameter parameter, ManualResetEvent manualResetEvent)
		{
			Parameter = parameter;
			ManualResetEvent = manualResetEvent;

            if (Parameter != null)
			{
				if (!string.IsNullOrWhiteSpace(Parameter.MultistateValue))
				{
					// Builds one item per enum value the service reports for this parameter name,
					// and marks the item equal to the current multistate value as selected.
					List<string> multistateEnumValues = new List<string>(MultistateService.GetEnumValues(Parameter?.Name));
					ValueList = new List<CustomItem>();
					foreach (var item in multistateEnumValues)
					{
						ValueList.Add(new CustomItem()
						{
							Text = item,
							TapCommand = TapCommand,
							IsSelected = Parameter.MultistateValue == item
                        });
					}
					Value = Parameter.MultistateValue ?? Parameter.Data.Value ?? string.Empty;
				}
				else
				{
					Value = Parameter.Value ?? Parameter.MultistateValue ?? Parameter.Data.Value ?? string.Empty;
				}

                // Must run after ValueList is filled, because it looks up ValuePosition there, and
                // before the parsing below, which depends on the mode flags it sets.
                SelectContentType();

                if (IsText)
                {
                    // Text values are stored with single quotes around them; they are stripped
                    // here for editing ("'abc'" becomes "abc") and put back in
                    // SetVariableFromView.
                    Value = Value.Trim(new char[]{'\''});
                }

                if (IsDateTime)
				{
					// If parsing fails, ValueDate keeps its default of the current time and
					// ValueTime stays zero.
					if (DateTime.TryParseExact(Value, DateUtils.DateTimeFormat,
						CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime result))
					{
                        ValueDate = result;
                        ValueTime = result.TimeOfDay;
                    }
				}
				else 
				{
					if (IsTime && TimeSpan.TryParse(Value, out TimeSpan resultSpan))
					{
						ValueTime = resultSpan;
					}
					if (IsDate && DateTime.TryParseExact(Value, DateUtils.DateTimeFormat,
						CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime resultDate))
					{
                        ValueDate = resultDate;
                    }
				}
			}
		}

		public void SetVariableFromView()
		{
            // Nothing is written while the parameter reports an error on its Value property.
            if (Parameter.PropertyHasError(nameof(Parameter.Value)))
            {
                return;
            }

            string strValue = string.Empty;

			if (Value != null)
			{
				strValue = Value;
			}

			// The checks below run in sequence and each match overwrites strValue. A date-time
			// parameter has both IsDate and IsDateTime set, so its combined string replaces the
			// date-only one.
			if (IsText)
			{
				strValue = "'" + Value + "'";
			}	

			if (IsDate)
			{
				strValue = ValueDate.ToString("yyyy-MM-dd");
			}

			if (IsTime)
			{
				// Adding the span to midnight lets it be formatted as a clock time; 1:02:03
				// becomes "01:02:03".
				DateTime result = DateTime.Today;
				result = result.Add(ValueTime);
                strValue = result.ToString("HH:mm:ss");
			}

			if (IsDateTime)
			{
				DateTime result = ValueDate;
				result = result.Add(ValueTime);
                strValue = result.ToString("yyyy-MM-dd-HH:mm:ss");
			}

            if (IsSelect)
			{
				// Maps the selected item's text back to the raw value, falling back to Value when
				// no item is selected.
				strValue = MultistateService.GetValueFromEnum(Parameter.Name, ValueList.FirstOrDefault(i => i.IsSelected)?.Text ?? Value);
			}

			if (IsDuration && Hour != null && Minute != null && Second != null)
			{
				// Days come from the original Value because there is no day picker; hours, minutes
				// and seconds come from the pickers. Days 1 with "02", "05", "30" gives
				// "1d2h5m30s0ms", and milliseconds are always 0.
				TimeSpan durationTime = new TimeSpan(Convert.ToInt32(durationArray[0] ?? "0"), (int)Convert.ToInt16(Hour), (int)Convert.ToInt16(Minute), (int)Convert.ToInt16(Second));
				strValue = $"{durationTime.Days}d{durationTime.Hours}h{durationTime.Minutes}m{durationTime.Seconds}s{durationTime.Milliseconds}ms";
			}

			// Only the workspace applies the new value; this class never writes to the parameter
			// directly.
			mobileWorkspace.SetParameterValue(Parameter, strValue);
		}

		private void SelectContentType()
		{
			if (!Parameter.ReadOnly)
			{
                IsNotReadOnly = true;
				IsReadOnly = false;

                // The range hint is set independently of the editor mode chosen below.
                if (!string.IsNullOrWhiteSpace(Parameter.Limits))
				{
					IsMinMax = true;
				}

				//Numeric
				if (Parameter.DataKind.MatchWith(DataKinds.NumericFormats))
				{
					// The data-kind checks run in order and the first match wins; anything
					// unmatched becomes text. Numeric is the only mode that turns on the keyboard.
					IsNumeric = true;
					IsKeyboardAvailable = true;
				}
                //Time
                else if (Parameter.DataKind.MatchWith(DataKinds.Time) || Parameter.DataKind.MatchWith(DataKinds.TimeOfDay))
                {
                    IsTime = true;
                }
                //DateAndTime
                else if(Parameter.DataKind.MatchWith(DataKinds.DateAndTime) || Parameter.DataKind.MatchWith(DataKinds.DateOfTime))
				{
					IsDate = true;
					IsDateTime = true;
					// Date-and-time kinds set both date flags, and the OK button is relabelled.
					OkButtonText = RendarelStrings.Next;
				}
				//Date
				else if (Parameter.DataKind.MatchWith(DataKinds.Date))
				{
					IsDate = true;
				}
				//Duration
				else if (Parameter.DataKind.MatchWith(DataKinds.Duration))
				{
					IsDuration = true;
					// The pickers must be filled before the IndexOf lookups. A value that does not
					// parse gives "00" and therefore index 0.
					SetDurationPickers();
					ValueHourPosition = HourList.IndexOf(Hour);
					ValueMinutePosition = MinuteList.IndexOf(Minute);
					ValueSecondPosition = SecondList.IndexOf(Second);
				}
				//Boolean
				else if (Parameter.DataKind.MatchWith(DataKinds.StatedDataTypes))
				{
					IsBool = true;
				}
				//Text
				else 
				{
					IsText = true;
				}

				//Select
                if (MultistateService.HasMultistate(Parameter.Name))
                {
                    // A multistate parameter overrides the text, numeric, keyboard and boolean
                    // flags, but any time, date or duration flag stays set. ValuePosition is -1
                    // when no item matches.
                    IsSelect = true;
					IsText = false;
					IsNumeric = false;
					IsKeyboardAvailable = false;
					IsBool = false;
					ValuePosition = ValueList.FindIndex(item => item.Text.Equals(MultistateValue));
                }
            }
			else
			{
				IsNotReadOnly = false;
				IsReadOnly = true;

                // Read-only parameters are shown only as a boolean or as text, never with a
                // picker.
                if (!MultistateService.HasMultistate(Parameter.Name) && Parameter.DataKind.MatchWith(DataKinds.StatedDataTypes))
                {
					IsNumeric = false;
					IsKeyboardAvailable = false;
					IsText = false;
					IsBool = true;
                }
                else
                {
					IsNumeric = false;
					IsKeyboardAvailable = false;
					IsText = true;
					IsBool = false;
                }
			}
		}

		private void SetDurationPickers()
		{
			string value = string.Empty;
			// Fills hours with "00" to "99" and minutes and seconds with "00" to "59". The zero
			// padding matches the strings produced by Hour, Minute and Second.
			for (int i = 0; i < 100; i++)
			{
				if (i < 10)
				{
					value = "0" + i.ToString();
				}
				else
				{
					value = i.ToString();
				}

				HourList.Add(value);

				if (i < 60)
				{
					MinuteList.Add(value);
					SecondList.Add(value);
				}
			}
		}

        /// <summary>
        /// Keeps a single selection: the tapped item, compared by reference, becomes selected and
        /// every other item is cleared.
        /// </summary>
        private void ExecuteTap(CustomItem item) => ValueList.ForEach(i => i.IsSelected = i == item);
    }
}
