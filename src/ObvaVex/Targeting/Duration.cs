/*
 * Represents a signed time span as a whole number of milliseconds, convertible to and from long.
 * It parses and writes text made of unit-suffixed counts in descending order, such as 1d2h3m4s5ms.
 * TryParse walks the text one character at a time: it collects a number when a letter follows,
 * then applies it when that letter sequence ends. MillisecondsToString splits the count back into
 * days down to milliseconds. The IConvertible members pass the millisecond count to numeric
 * targets and reject bool, char and DateTime.
 */
using System;
using System.Globalization;
using System.Numerics;
using System.Text;

namespace ObvaVex.Targeting
{
	/// <summary>
	/// Represents a time duration.
	/// </summary>
	public struct Duration : IComparable, IComparable<Duration>, IConvertible, IEquatable<Duration>
	{
		#region Fields

		/// <summary>
		/// The number of microseconds per millisecond.
		/// </summary>
		public const long MicroPerMilli = 1000;
		/// <summary>
		/// The number of miliseconds per second.
		/// </summary>
		public const long MilliPerSecond = 1000;
		/// <summary>
		/// The number of milliseconds per minute.
		/// </summary>
		public const long MilliPerMinute = MilliPerSecond * 60;
		/// <summary>
		/// The number of milliseconds per hour.
		/// </summary>
		public const long MilliPerHour = MilliPerMinute * 60;
		/// <summary>
		/// The number of milliseconds per day.
		/// </summary>
		public const long MilliPerDay = MilliPerHour * 24;

		/// <summary>
		/// The total amount of milliseconds.
		/// </summary>
		private long totalMilliseconds;

		#endregion

		#region Properties

		/// <summary>
		/// Gets the total amount of milliseconds.
		/// </summary>
		public long TotalMilliseconds { get { return totalMilliseconds; } }

		/// <summary>
		/// Gets the total amount of seconds, disregarding the miliseconds.
		/// </summary>
		public long TotalSeconds { get { return TotalMilliseconds / MilliPerSecond; } }

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of a <see cref="Duration"/> class.
		/// </summary>
		/// <param name="milliseconds">A number of milliseconds.</param>
		public Duration(long milliseconds)
		{
			// Negative values are allowed; the sign is written by MillisecondsToString and applied
			// by TryParse.
			totalMilliseconds = milliseconds;
		}

		#endregion

		#region Operators

		/// <summary>
		/// Defines an explicit conversion of a Duration object to a System.Numerics.BigInteger value.
		/// </summary>
		/// <param name="duration">The duration to convert to BigInteger value.</param>
		/// <returns>The converted duration.</returns>
		public static explicit operator BigInteger (Duration duration)
		{
			// The BigInteger holds the millisecond count.
			return new BigInteger(duration.TotalMilliseconds);
		}

		/// <summary>
		/// Defines an implicit conversion of a Duration object to a long.
		/// </summary>
		/// <param name="duration">The duration to convert to long.</param>
		/// <returns>The converted duration.</returns>
		public static implicit operator long(Duration duration)
		{
			// Because this conversion and the one from long are implicit, a Duration can be used
			// wherever a long is expected; DateAndTime.Add and CompareTo rely on this.
			return duration.TotalMilliseconds;
		}

		/// <summary>
		/// Defines an implicit conversion of a long value to a duration.
		/// </summary>
		/// <param name="value">The value to convert to duration.</param>
		/// <returns>The converted value.</returns>
		public static implicit operator Duration(long value)
		{
			// A plain long is taken as milliseconds, so assigning 1000 gives one second.
			return new Duration(value);
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Converts a number of microseconds to a string.
		/// </summary>
		/// <param name="microseconds">The microseconds value to convert.</param>
		/// <returns>The string representing the microseconds value.</returns>
		public static string MicrosecondsToString(long microseconds)
		{
			// Division truncates toward zero, so the sign stays on the milliseconds and the
			// remainder is made positive. For example -1500 µs gives -1 ms and 500 µs, which is
			// written "-1.500ms".
			if (microseconds < 0 && microseconds > -MicroPerMilli)
				return "-" + MillisecondsToString(0, -microseconds);
			return MillisecondsToString(microseconds / MicroPerMilli, Math.Abs(microseconds % MicroPerMilli));
		}

		/// <summary>
		/// Converts a number of milliseconds to a string.
		/// </summary>
		/// <param name="milliseconds">The miliseconds value to convert.</param>
		/// <param name="microseconds">An optional number of microseconds, between 0 and 1000.</param>
		/// <returns>The string representing the milliseconds value.</returns>
		public static string MillisecondsToString(long milliseconds, long microseconds = 0)
		{
			// Zero is special-cased because every unit below is skipped when its count is zero,
			// which would otherwise leave an empty string.
			if (milliseconds == 0 && microseconds == 0)
				return "0ms";

			StringBuilder builder = new StringBuilder();
			// The sign is written once, and the rest works on the magnitude so every unit count is
			// non-negative.
			if (milliseconds < 0)
			{
				builder.Append('-');
				milliseconds = -milliseconds;
			}

			// Each unit takes what it can and passes on the remainder. For example 5,400,000 ms
			// has 0 days and 1 hour, leaving 1,800,000, which is 30 minutes, so the result is
			// "1h30m".
			long days = milliseconds / MilliPerDay;
			if (days > 0)
			{
				builder.AppendFormat("{0}d", days);
				milliseconds %= MilliPerDay;
			}

			long hours = milliseconds / MilliPerHour;
			if (hours > 0)
			{
				builder.AppendFormat("{0}h", hours);
				milliseconds %= MilliPerHour;
			}

			long minutes = milliseconds / MilliPerMinute;
			if (minutes > 0)
			{
				builder.AppendFormat("{0}m", minutes);
				milliseconds %= MilliPerMinute;
			}

			long seconds = milliseconds / MilliPerSecond;
			if (seconds > 0)
			{
				builder.AppendFormat("{0}s", seconds);
				milliseconds %= MilliPerSecond;
			}

			// Milliseconds and microseconds share one suffix; for example 1 ms with 5 µs gives
			// "1.005ms", because the microseconds are padded to three digits.
			if (milliseconds > 0 || microseconds > 0)
			{
				builder.Append(milliseconds);
				if (microseconds > 0)
					builder.AppendFormat(".{0:000}", microseconds);

				builder.Append("ms");
			}

			return builder.ToString();
		}

		/// <summary>
		/// Parses a duration.
		/// </summary>
		/// <param name="text">The string value to parse.</param>
		/// <returns>A duration value.</returns>
		public static Duration Parse(string text)
		{
			Duration duration;
			// The boolean result is ignored, so text that does not parse gives a zero duration
			// rather than an exception.
			Duration.TryParse(text, out duration);
			return duration;
		}

		/// <summary>
		/// Try to parse the text and create the duration from it.
		/// </summary>
		/// <param name="text">The text to parse.</param>
		/// <param name="duration">The parsed value. Zeros if fails.</param>
		/// <returns>True if <paramref name="text"/> was successfully parsed; otherwise false.</returns>
		public static bool TryParse(string text, out Duration duration)
		{
			// This zero value is what the caller receives from every early return false below.
			duration = new Duration();

			// Remove _ in the text
			if (text.Contains("_"))
				text = text.Replace("_", string.Empty);

			// Check each char of the text
			long totalMilliseconds = 0;
			// digitIndex marks where the current number or unit token starts, and -1 means no
			// token is open. countValue holds the last parsed number until its unit is seen, and
			// -1 means none is pending. lastLetterAmountValue stores the previous unit's size in
			// milliseconds so the order of units can be checked.
			int digitIndex = -1;
			double countValue = -1;

			long lastLetterAmountValue = 0;
			bool negative = false;
			// Trace of "1h30m": "1" is parsed when the following 'h' is seen, then 'h' adds
			// 3,600,000. "30" is parsed before 'm', and 'm' adds 30 × 60,000. The total is
			// 5,400,000.
			for (int i = 0; i < text.Length; i++)
			{
				// Check the first char, may be the sign
				if (i == 0)
				{
					// Got negative sign
					if (text[i] == '-')
					{
						// A sign counts only as the first character, and it is applied to the
						// whole total at the end, so "-1h30m" is -5,400,000.
						negative = true;
						continue;
					}
					// Got plus sign
					else if (text[i] == '+')
					{
						continue;
					}
				}

				// Opens a new token at the first character that is not a leading sign.
				if (digitIndex == -1)
					digitIndex = i;

				if (char.IsLetter(text[i]))
				{
					// The unit is closed only when the next character is not a letter. For "ms"
					// the 'm' is skipped, leaving the token open, and the 's' closes it as "ms".
					if (i + 1 >= text.Length ||      // DESERIALIZE: Deserialize TIME --> T#10h2m50s500ms, check if the next char exists
						!char.IsLetter(text[i + 1])) // Check that the next char is not a letter, to detect ms
					{
						// The token runs from digitIndex to the current letter. Because the number
						// part was closed earlier, it normally holds only the unit letters.
						string period = text.Substring(digitIndex, i - digitIndex + 1);
						long letterAmount;
						switch (period)
						{
							// Any unit other than d, h, m, s or ms makes the whole parse fail.
							case "d": letterAmount = MilliPerDay; break;
							case "h": letterAmount = MilliPerHour; break;
							case "m": letterAmount = MilliPerMinute; break;
							case "s": letterAmount = MilliPerSecond; break;
							case "ms": letterAmount = 1; break;
							default: return false;
						}

						// Leter units must be descending
						if (lastLetterAmountValue != 0 && lastLetterAmountValue <= letterAmount)
							return false;
						
						// Change the last used letter value
						lastLetterAmountValue = letterAmount;

						// Parse the count and add it to the total milliseconds
						if (countValue == -1)
							return false;
						totalMilliseconds += (long)(countValue * letterAmount);
						// Resetting both markers shows that the number has been used and that the
						// next character starts a new token.
						countValue = -1;
						digitIndex = -1;

						// Move to next char
						continue;
					}
				}
				// Check if a value has been detected (count)
				else if (i + 1 >= text.Length ||      // DESERIALIZE: Deserialize TIME --> T#10h2m50s500ms, check if the next char exists
					char.IsLetter(text[i + 1])) // Check that the next char is not a letter, to detect ms
				{
					// Parse the value to a double
					if (!double.TryParse(text.Substring(digitIndex, i - digitIndex + 1), NumberStyles.Any, CultureInfo.InvariantCulture, out countValue))
						return false;

					// The token is closed, but countValue stays set until a unit consumes it.
					digitIndex = -1;
				}
			}

			// Missing end letter
			if (countValue != -1)
				return false;

			duration = new Duration(negative ? -totalMilliseconds : totalMilliseconds);
			return true;
		}

		/// <inheritdoc/>
		public override string ToString()
		{
			return Duration.MillisecondsToString(TotalMilliseconds);
		}

		#endregion

		#region Interface Implementations

		/// <inheritdoc/>
		public int CompareTo(object obj)
		{
			// A boxed Duration unboxes to the nullable type. Anything else, including null,
			// throws.
			Duration? value = obj as Duration?;
			if (!value.HasValue)
				throw new ArgumentException("not a duration");

			return CompareTo(value.Value);
		}

		/// <inheritdoc/>
		public int CompareTo(Duration other)
		{
			// The other value is converted to long through the implicit operator, so durations
			// order by their millisecond counts.
			return TotalMilliseconds.CompareTo((long)other);
		}

		/// <inheritdoc/>
		public bool Equals(Duration other)
		{
			// Equality is by millisecond count alone.
			return TotalMilliseconds == other.TotalMilliseconds;
		}

		/// <inheritdoc/>
		public TypeCode GetTypeCode()
		{
			// Reports the type code of the underlying long, which is Int64.
			return TotalMilliseconds.GetTypeCode();
		}

		/// <inheritdoc/>
		public bool ToBoolean(IFormatProvider provider)
		{
			// A duration has no boolean, char or DateTime meaning, so those conversions always
			// throw InvalidCastException.
			throw new InvalidCastException();
		}

		/// <inheritdoc/>
		public char ToChar(IFormatProvider provider)
		{
			throw new InvalidCastException();
		}

		/// <inheritdoc/>
		public sbyte ToSByte(IFormatProvider provider)
		{
			// The narrowing numeric conversions cast the millisecond count directly to the target
			// type.
			return (sbyte)TotalMilliseconds;
		}

		/// <inheritdoc/>
		public byte ToByte(IFormatProvider provider)
		{
			return (byte)TotalMilliseconds;
		}

		/// <inheritdoc/>
		public short ToInt16(IFormatProvider provider)
		{
			return (short)TotalMilliseconds;
		}

		/// <inheritdoc/>
		public ushort ToUInt16(IFormatProvider provider)
		{
			return (ushort)TotalMilliseconds;
		}

		/// <inheritdoc/>
		public int ToInt32(IFormatProvider provider)
		{
			return (int)TotalMilliseconds;
		}

		/// <inheritdoc/>
		public uint ToUInt32(IFormatProvider provider)
		{
			return (uint)TotalMilliseconds;
		}

		/// <inheritdoc/>
		public long ToInt64(IFormatProvider provider)
		{
			return TotalMilliseconds;
		}

		/// <inheritdoc/>
		public ulong ToUInt64(IFormatProvider provider)
		{
			return (ulong)TotalMilliseconds;
		}

		/// <inheritdoc/>
		public float ToSingle(IFormatProvider provider)
		{
			// The floating and decimal conversions widen the millisecond count implicitly.
			return TotalMilliseconds;
		}

		/// <inheritdoc/>
		public double ToDouble(IFormatProvider provider)
		{
			return TotalMilliseconds;
		}

		/// <inheritdoc/>
		public decimal ToDecimal(IFormatProvider provider)
		{
			return TotalMilliseconds;
		}

		/// <inheritdoc/>
		public DateTime ToDateTime(IFormatProvider provider)
		{
			throw new InvalidCastException();
		}

		/// <inheritdoc/>
		public string ToString(IFormatProvider provider)
		{
			// The provider is ignored. The shared TIME formatter calls back into ToString, so the
			// result has the same unit-suffixed form.
			return DataTypeFormatterTime.Instance.ToString(this);
		}

		/// <inheritdoc/>
		public object ToType(Type conversionType, IFormatProvider provider)
		{
			// Other target types are handled by Convert.ChangeType on the millisecond count, with
			// the given provider.
			return Convert.ChangeType(TotalMilliseconds, conversionType, provider);
		}

		#endregion
	}
}
