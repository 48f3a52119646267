/*
 * Gives each DataKind a fixed integer code for storage and a size in bits, and decides whether one
 * kind is contained in another. Decoding a code treats it as a bit position, while MatchWith tests
 * flags, so the kinds are used as bit flags.
 */
namespace ObvaVex.Targeting
{
	/// <summary>
	/// Extension methods for <see cref="DataKind"/>.
	/// </summary>
	public static class DataKindExtensions
	{
		#region Public Methods

		/// <summary>
		/// Gets the code value of this <see cref="DataKind"/> class instance, used to store it in a stream or file.
		/// </summary>
		/// <param name="kind">This instance.</param>
		/// <returns>The code of this data kind.</returns>
		public static int GetCode(this DataKind kind)
		{
			// These codes are what gets stored, so changing one breaks data written earlier. WORD,
			// DWORD and LWORD sit at 2 to 4 even though they are listed later; kinds not listed
			// get -1.
			switch (kind)
			{
				case DataKind.BOOL: return 0;
				case DataKind.BYTE: return 1;
				case DataKind.SINT: return 5;
				case DataKind.INT: return 6;
				case DataKind.DINT: return 7;
				case DataKind.LINT: return 8;
				case DataKind.USINT: return 9;
				case DataKind.UINT: return 10;
				case DataKind.UDINT: return 11;
				case DataKind.ULINT: return 12;
				case DataKind.REAL: return 13;
				case DataKind.LREAL: return 14;
				case DataKind.STRING: return 15;
				case DataKind.WSTRING: return 16;
				case DataKind.CHAR: return 17;
				case DataKind.WCHAR: return 18;
				case DataKind.WORD: return 2;
				case DataKind.DWORD: return 3;
				case DataKind.LWORD: return 4;
				case DataKind.TIME: return 19;
				case DataKind.LTIME: return 20;
				case DataKind.DATE: return 21;
				case DataKind.LDATE: return 22;
				case DataKind.DT: return 23;
				case DataKind.LDT: return 24;
				case DataKind.TOD: return 25;
				case DataKind.LTOD: return 26;
				case DataKind.ARRAY: return 27;
				case DataKind.STRUCT: return 28;
				default: return -1;
			}
		}

		/// <summary>
		/// Gets the data kind from the given code value.
		/// </summary>
		/// <param name="code">The code to convert to data kind.</param>
		/// <returns>The data kind of the code.</returns>
		public static DataKind GetKind(int code)
		{
			// The code is used as a shift count, so code 6 produces the value 64 cast to DataKind.
			// C# masks an int shift count to its low five bits, so the -1 that GetCode returns for
			// unknown kinds becomes a shift by 31.
			return (DataKind)(1 << code);
		}

		/// <summary>
		/// Gets the size of this <see cref="DataKind"/> as bits.
		/// </summary>
		/// <param name="kind">This instance.</param>
		/// <returns>The size of data kind in bits.</returns>
		public static uint GetSizeBit(this DataKind kind)
		{
			// ARRAY, STRUCT and any other kind not listed report 0 bits. Callers cannot size those
			// kinds from this method.
			switch (kind)
			{
				case DataKind.BOOL: return 1;
				case DataKind.BYTE: return 8;

				case DataKind.SINT: return 8;
				case DataKind.INT: return 16;
				case DataKind.DINT: return 32;
				case DataKind.LINT: return 64;

				case DataKind.USINT: return 8;
				case DataKind.UINT: return 16;
				case DataKind.UDINT: return 32;
				case DataKind.ULINT: return 64;

				case DataKind.REAL: return 32;
				case DataKind.LREAL: return 64;

				case DataKind.STRING: return 664;
				case DataKind.WSTRING: return 1328;

				case DataKind.CHAR: return 8;
				case DataKind.WCHAR: return 16;

				case DataKind.WORD: return 16;
				case DataKind.DWORD: return 32;
				case DataKind.LWORD: return 64;

				case DataKind.TIME: return 32;
				case DataKind.LTIME: return 64;

				case DataKind.DATE: return 32;
				case DataKind.LDATE: return 64;

				case DataKind.DT: return 32;
				case DataKind.LDT: return 64;

				case DataKind.TOD: return 32;
				case DataKind.LTOD: return 64;

				default: return 0;
			}
		}

		/// <summary>
		/// Determines if two data kinds are compatible between them.
		/// </summary>
		/// <param name="kind">This kind.</param>
		/// <param name="other">The other kind.</param>
		/// <returns>True if both kinds matches, to help identify what data kind the value has; otherwise false.</returns>
		public static bool MatchWith(this DataKind kind, DataKind other)
		{
			// HasFlag is true when every bit of kind is also set in other, so a single kind
			// matches a combined set that contains it. NONE never matches.
			return kind != DataKind.NONE && other.HasFlag(kind);
		}

		#endregion
	}
}
