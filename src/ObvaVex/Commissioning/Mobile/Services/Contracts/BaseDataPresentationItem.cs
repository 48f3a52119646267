/*
 * Holds one timestamped data sample with its data kind and unit, and turns it into a unit symbol
 * for display and a double in the converted unit. When an ISAI unit is set, ISAIConversionService
 * handles both the symbol and the value; otherwise the resolved ConversionService uses the
 * UnitOfMeasure. Conversion runs again on every read of ConvertedDoubleValue or UomSymbol, so
 * changing UoM, ISAI_UoM or DataKind after construction changes later results.
 */
using System;
using ObvaVex.Commissioning.Services;
using ObvaVex.Targeting;
using Pribero.Compiler.DataModel;
using ObvaVex.Mobile;

namespace ObvaVex.Commissioning.Mobile.Services.Contracts
{
	/// <summary>
	/// The monitoring BaseDataPresentationItem implementation.
	/// </summary>
	public abstract class BaseDataPresentationItem
	{
		#region Private Fields

		private static ConversionService _conversionService;

		/// <summary>
		/// Resolved from the IoC container on first access, then cached in a static field that all
		/// items share.
		/// </summary>
		public static ConversionService ConversionService { get => _conversionService ?? (_conversionService = IoC.Instance.Resolve<ConversionService>()); }
		#endregion Private Fields

		public double? ConvertedDoubleValue { get => GetConvertedDoubleValue(Value, DataKind, UoM, ISAI_UoM); }

		public virtual DateTime Date
		{
			get;
			set;
		}

		public virtual ISAI_VarUoMT? ISAI_UoM
		{
			get;
			set;
		}

		public virtual UnitOfMeasure UoM
		{
			get;
			set;
		}

		public virtual DataKind DataKind
		{
			get;
			set;
		}

		/// <summary>
		/// The <see cref="Date"/> value in local time.
		/// </summary>
		public DateTime LocalDate => Date.ToLocalTime();

		/// <summary>
		/// The <see cref="ValueUnion"/> value.
		/// </summary>
		public virtual ValueUnion? Value
		{
			// Get-only, so only the constructor assigns it unless a subclass overrides the getter.
			get;
		}

		/// <summary>
		/// Gets whether the value is a boolean.
		/// </summary>
		public bool IsBoolean => DataKind == DataKind.BOOL;

		public string UomSymbol { get => (!ISAI_UoM.HasValue) ? ConversionService.GetSymbol(UoM) : ISAIConversionService.GetConvertedSymbol(ISAI_UoM); }


		/// <summary>
		/// Initializes a new instance of the <see cref="BaseDataPresentationItem" /> class.
		/// </summary>
		/// <param name="date">The date.</param>
		/// <param name="value">The value union.</param>
		/// <param name="dataKind">The value type.</param>
		public BaseDataPresentationItem(DateTime date, ValueUnion? value, DataKind dataKind, UnitOfMeasure uom, ISAI_VarUoMT? isai_uom)
		{
			Date = date;
			DataKind = dataKind;
			Value = value;
			UoM = uom;
			ISAI_UoM = isai_uom;
		}

		public static double? GetConvertedDoubleValue(ValueUnion? value, DataKind dataKind, UnitOfMeasure uom, ISAI_VarUoMT? isai_uom)
		{
			if (value == null)
			{
				return null;
			}

			// A non-null ISAI unit takes priority, and UoM is then ignored.
			var convertedValue = isai_uom.HasValue ? ISAIConversionService.ConvertValueFrom((ValueUnion)value, dataKind, isai_uom) : ConversionService.ConvertValueFrom((ValueUnion)value, dataKind, uom);
			return GetDoubleValue(convertedValue, dataKind);
		}

		/// <summary>
		/// Reads the union field that matches the kind: BOOL gives 1 or 0, signed integers read
		/// LINT, unsigned and bit-string kinds read ULINT, and REAL and LREAL read their own
		/// fields. A null value or any other kind gives null.
		/// </summary>
		private static double? GetDoubleValue(ValueUnion? value, DataKind dataKind)
		{
			if (dataKind == DataKind.BOOL)
			{
				return value == null ? null : (double?)(((ValueUnion)value).BOOL ? 1 : 0);
			}
			else if (dataKind.MatchWith(DataKind.SINT | DataKind.INT | DataKind.DINT | DataKind.LINT))
			{
				return (double?)(value?.LINT);
			}
			else if (dataKind.MatchWith(DataKind.BYTE | DataKind.WORD | DataKind.DWORD | DataKind.LWORD | DataKind.USINT | DataKind.UINT | DataKind.UDINT | DataKind.ULINT))
			{
				return (double?)(value?.ULINT);
			}
			else if (dataKind.MatchWith(DataKind.REAL))
			{
				return (double?)(value?.REAL);
			}
			else if (dataKind.MatchWith(DataKind.LREAL))
			{
				return (double?)(value?.LREAL);
			}
			else
			{
				return null;
			}
		}
	}
}
