using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;

namespace ObvaVex.Targeting
{
  /// <summary>Abstract unit of measure representation.</summary>
  public abstract class UnitOfMeasure : IEquatable<UnitOfMeasure>
  {
    /// <summary>The unit used as a divider.</summary>
    protected const string PerSeparator = "_PER_";

    /// <summary>The prefixes used for unit degrees (index is the degree).</summary>
    protected static readonly string[] DegreePrefix = new string[] { "", "", "SQUARE_", "CUBIC_" };

    private static Dictionary<string, int> prefixMultipliers = (Dictionary<string, int>) null;
    private string id;

    /// <summary>Gets the dictionary of known power multipliers.</summary>
    protected static Dictionary<string, int> PrefixMultipliers
    {
      get
      {
        if (UnitOfMeasure.prefixMultipliers == null)
        {
          UnitOfMeasure.prefixMultipliers = new Dictionary<string, int>();
          UnitOfMeasure.prefixMultipliers.Add("PICO", -12);
          UnitOfMeasure.prefixMultipliers.Add("NANO", -9);
          UnitOfMeasure.prefixMultipliers.Add("MICRO", -6);
          UnitOfMeasure.prefixMultipliers.Add("MILLI", -3);
          UnitOfMeasure.prefixMultipliers.Add("CENTI", -2);
          UnitOfMeasure.prefixMultipliers.Add("DECI", -1);
          UnitOfMeasure.prefixMultipliers.Add("DECA", 1);
          UnitOfMeasure.prefixMultipliers.Add("HECTO", 2);
          UnitOfMeasure.prefixMultipliers.Add("KILO", 3);
          UnitOfMeasure.prefixMultipliers.Add("MEGA", 6);
          UnitOfMeasure.prefixMultipliers.Add("GIGA", 9);
          UnitOfMeasure.prefixMultipliers.Add("TERA", 12);
          UnitOfMeasure.prefixMultipliers.Add("THOUSANDTHS_", -3);
          UnitOfMeasure.prefixMultipliers.Add("CENTS_", -2);
          UnitOfMeasure.prefixMultipliers.Add("TENTHS_", -1);
          UnitOfMeasure.prefixMultipliers.Add("DOZENS_", 1);
          UnitOfMeasure.prefixMultipliers.Add("HUNDREDTHS_", 2);
          UnitOfMeasure.prefixMultipliers.Add("THOUSANDS_", 3);
        }
        return UnitOfMeasure.prefixMultipliers;
      }
    }

    /// <summary>Gets the represenation of the unit in the in-file format.</summary>
    /// <remarks>This is the base for construction of the output file format.</remarks>
    public string Id
    {
      get
      {
        if (this.id == null)
          this.id = this.ToText();
        return this.id;
      }
    }

    /// <summary>
    /// Gets the value indicating whether the unit is a basic or composite unit..
    /// </summary>
    /// <remarks>The composite unit must use <see cref="P:ObvaVex.Targeting.CompositeUnitOfMeasure.Units" /> property.</remarks>
    public virtual bool IsComposite
    {
      get
      {
        return false;
      }
    }

    /// <summary>Parses the unit of measurement.</summary>
    /// <param name="text">The textual representation of the unit (not null).</param>
    /// <returns>The unit of measure or 'null' if no matching unit has been found.</returns>
    public static UnitOfMeasure Parse(string text)
    {
      if (text == null)
        text = string.Empty;
      UnitOfMeasure unit = (UnitOfMeasure) null;
      int start = text.IndexOf(UnitOfMeasure.PerSeparator);
      if (start >= 0)
      {
        BasicUnitOfMeasure u1 = (BasicUnitOfMeasure) UnitOfMeasure.Parse(text.Substring(0, start));
        int startIndex = start + UnitOfMeasure.PerSeparator.Length;
        BasicUnitOfMeasure u2 = UnitOfMeasure.Parse(text.Substring(startIndex, text.Length - startIndex)) as BasicUnitOfMeasure;
        if (u1 != null && u2 != null)
          unit = (UnitOfMeasure) new CompositeUnitOfMeasure(new BasicUnitOfMeasure[2]
          {
            u1,
            (BasicUnitOfMeasure) u2.Clone(-u2.Degree)
          });
      }
      else
      {
        int degree = 1;
        for (int index = 0; index < UnitOfMeasure.DegreePrefix.Length; ++index)
        {
          if (!string.IsNullOrEmpty(UnitOfMeasure.DegreePrefix[index]) && text.StartsWith(UnitOfMeasure.DegreePrefix[index]))
          {
            text = text.Substring(UnitOfMeasure.DegreePrefix[index].Length);
            degree = index;
            break;
          }
        }
        int multiplierPower = 0;
        string str = "";
        foreach (KeyValuePair<string, int> keyValuePair in UnitOfMeasure.PrefixMultipliers)
        {
          if (!string.IsNullOrEmpty(keyValuePair.Key) && text.StartsWith(keyValuePair.Key))
          {
            text = text.Substring(keyValuePair.Key.Length);
            multiplierPower = keyValuePair.Value;
            str = keyValuePair.Key;
            break;
          }
        }
        ConversionUnit conversionUnit = ((IEnumerable<ConversionUnit>) ConversionInfo.Default.Units).FirstOrDefault<ConversionUnit>((Func<ConversionUnit, bool>) (u => u.Id == text));
        if (conversionUnit != null)
          unit = (UnitOfMeasure) new BasicUnitOfMeasure(conversionUnit.Id, conversionUnit.RefId, str, multiplierPower, degree);
      }
      return unit;
    }

    /// <summary>
    /// Simplifies the unit of measure so the composite units are expanded to only basic units.
    /// For example when converting from 'm'/'s' to 'mhm'/'min' it will convert 'm'/'s' to 'hm' and 'min'.
    /// </summary>
    /// <param name="from">The measure to be converted from (multiplier).</param>
    /// <param name="to">The measure to be converted to (divider).</param>
    public static void Simplify(ref UnitOfMeasure from, ref UnitOfMeasure to)
    {
      if (!from.IsComposite || !to.IsComposite)
        return;
      CompositeUnitOfMeasure cfrom = from as CompositeUnitOfMeasure;
      CompositeUnitOfMeasure cto = to as CompositeUnitOfMeasure;
      from = cfrom.SubtractUnits(cto.Units);
      to = cto.SubtractUnits(cfrom.Units);
    }

    /// <summary>Has the same value as the 'Id' property.</summary>
    /// <returns>The unit text.</returns>
    public override string ToString()
    {
      return this.Id;
    }

    /// <summary>
    /// Compares the units. Equals when both units are of the same type, have the same Unit and MultiplierPower properties.
    /// </summary>
    public abstract bool Equals(UnitOfMeasure other);

    /// <summary>
    /// Compares the units.
    /// Matches when both units are of the same type, have the same Unit and MultiplierPower properties.
    /// In case of composite units they must also have the same length of <see cref="P:ObvaVex.Targeting.CompositeUnitOfMeasure.Units" />.
    /// </summary>
    public abstract bool Match(UnitOfMeasure other);

    /// <summary>
    /// Compares the units.
    /// Matches when both units are of the same type and have the same Unit property.
    /// </summary>
    public abstract bool MatchBase(UnitOfMeasure other);

    /// <summary>
    /// Clones the unit with specified degree.
    /// </summary>
    /// <param name="degree">The new degree.</param>
    /// <returns>The new unit instance.</returns>
    /// <remarks>
    /// When the current unit is composite, all its sub-units are multiplied by the specified 'degree'.
    /// </remarks>
    public abstract UnitOfMeasure Clone(int degree);

    /// <summary>Gets the textual representation of the unit.</summary>
    protected abstract string ToText();
  }

  /// <summary>Basic unit of measure implementation.</summary>
  public sealed class BasicUnitOfMeasure : UnitOfMeasure
  {
    /// <summary>Gets the degree of this unit in a composited unit (i.e. m/s^2).</summary>
    public int Degree { get; private set; }

    /// <summary>Gets the power of prefix multiplier (i.e. 'cm' is '10 power -2').</summary>
    public int MultiplierPower { get; private set; }

    /// <summary>
    /// Gets the prefix multiplier label (i.e. in case of 'cm' it is 'CENTI').
    /// </summary>
    public string MultiplierPrefix { get; private set; }

    /// <summary>
    /// Gets the name of the unit.
    /// </summary>
    public string Unit { get; private set; }

    /// <summary>
    /// Gets the refrence unit.
    /// </summary>
    public string UnitRef { get; private set; }

    /// <summary>Initializes a new instance of the unit of measure.</summary>
    public BasicUnitOfMeasure(string unit, string refUnit, string multiplierPrefix = "", int multiplierPower = 0, int degree = 1)
    {
      this.Unit = unit;
      this.UnitRef = refUnit;
      this.MultiplierPrefix = multiplierPrefix;
      this.MultiplierPower = multiplierPower;
      this.Degree = degree;
    }

    /// <summary>
    /// Clones the unit with specified degree.
    /// </summary>
    /// <param name="degree">The new degree.</param>
    /// <returns>The new unit instance.</returns>
    public override UnitOfMeasure Clone(int degree)
    {
      return (UnitOfMeasure) new BasicUnitOfMeasure(this.Unit, this.UnitRef, this.MultiplierPrefix, this.MultiplierPower, degree);
    }

    /// <summary>
    /// Compares the units. Equals when both units are of the same type, have the same Unit and MultiplierPower properties.
    /// </summary>
    public override bool Equals(UnitOfMeasure other)
    {
      BasicUnitOfMeasure basicUnitOfMeasure = other as BasicUnitOfMeasure;
      if (basicUnitOfMeasure == null || basicUnitOfMeasure.Degree != this.Degree)
        return false;
      return this.Match(other);
    }

    /// <summary>
    /// Compares the units.
    /// Matches when both units are of the same type, have the same Unit and MultiplierPower properties
    /// ('this.Degree = -other.Degree' when composited).
    /// </summary>
    public override bool Match(UnitOfMeasure other)
    {
      BasicUnitOfMeasure basicUnitOfMeasure = other as BasicUnitOfMeasure;
      if (basicUnitOfMeasure == null || !(basicUnitOfMeasure.Unit == this.Unit) || basicUnitOfMeasure.MultiplierPower != this.MultiplierPower)
        return false;
      return true;
    }

    /// <summary>
    /// Compares the units.
    /// Matches when both units are of the same type and have the same Unit property.
    /// </summary>
    public override bool MatchBase(UnitOfMeasure other)
    {
      BasicUnitOfMeasure basicUnitOfMeasure = other as BasicUnitOfMeasure;
      if (basicUnitOfMeasure == null || !(basicUnitOfMeasure.Unit == this.Unit))
        return false;
      return true;
    }

    /// <summary>Has the same value as the 'Id' property.</summary>
    /// <returns>The unit text.</returns>
    public override string ToString()
    {
      if (this.Degree >= 1)
        return base.ToString();
      return "ONE_PER_" + base.ToString();
    }

    /// <summary>
    /// Gets the textual representation of the unit.
    /// </summary>
    protected override string ToText()
    {
      if (this.Degree == 0)
        return "NONE";
      string str = this.Unit;
      if (this.MultiplierPower != 0)
        str = this.MultiplierPrefix + str;
      int num = Math.Abs(this.Degree);
      if (num != 1)
        str = num >= UnitOfMeasure.DegreePrefix.Length ? str + "_POW_" + (object) num : UnitOfMeasure.DegreePrefix[num] + str;
      return str;
    }
  }

  /// <summary>Represents the composite unit of measure.</summary>
  public sealed class CompositeUnitOfMeasure : UnitOfMeasure
  {
    private IList<BasicUnitOfMeasure> units;

    /// <summary>
    /// Gets the value indicating whether the unit is composite (see <see cref="P:ObvaVex.Targeting.CompositeUnitOfMeasure.Units" />).
    /// </summary>
    public override bool IsComposite
    {
      get
      {
        return true;
      }
    }

    /// <summary>Gets the list of units defining this composite unit.</summary>
    public IEnumerable<BasicUnitOfMeasure> Units
    {
      get
      {
        return (IEnumerable<BasicUnitOfMeasure>) this.units;
      }
    }

    /// <summary>
    /// Contructs a new instance.
    /// </summary>
    /// <param name="units">List of units.</param>
    public CompositeUnitOfMeasure(params BasicUnitOfMeasure[] units)
    {
      this.units = (IList<BasicUnitOfMeasure>) units;
    }

    /// <summary>
    /// Contructs a new instance.
    /// </summary>
    /// <param name="units">List of units.</param>
    public CompositeUnitOfMeasure(IList<BasicUnitOfMeasure> units)
    {
      this.units = units;
    }

    /// <summary>
    /// Clones the unit with specified degree.
    /// </summary>
    /// <param name="degree">The new degree.</param>
    /// <returns>The new unit instance.</returns>
    /// <remarks>
    /// When the current unit is composite, all its sub-units are multiplied by the specified 'degree'.
    /// </remarks>
    public override UnitOfMeasure Clone(int degree)
    {
      List<BasicUnitOfMeasure> units = new List<BasicUnitOfMeasure>();
      foreach (BasicUnitOfMeasure unit in this.Units)
        units.Add((BasicUnitOfMeasure) unit.Clone(unit.Degree * degree));
      return (UnitOfMeasure) new CompositeUnitOfMeasure((IList<BasicUnitOfMeasure>) units);
    }

    /// <summary>
    /// Compares the units. Equals when both units are of the same type, have the same Unit and MultiplierPower properties.
    /// </summary>
    public override bool Equals(UnitOfMeasure other)
    {
      return this.Match(other);
    }

    /// <summary>
    /// Compares the units.
    /// Matches when both units are of the same type, have the same Unit and MultiplierPower properties.
    /// In case of composite units they must also have the same length of <see cref="P:ObvaVex.Targeting.CompositeUnitOfMeasure.Units" />.
    /// </summary>
    public override bool Match(UnitOfMeasure other)
    {
      CompositeUnitOfMeasure unitOfMeasure = other as CompositeUnitOfMeasure;
      if (unitOfMeasure == null || unitOfMeasure.units.Count != this.units.Count)
        return false;
      if (unitOfMeasure == this)
        return true;
      foreach (BasicUnitOfMeasure u in unitOfMeasure.units)
      {
        BasicUnitOfMeasure unit = u;
        if (this.units.FirstOrDefault<BasicUnitOfMeasure>((Func<BasicUnitOfMeasure, bool>) (item => item.Equals((UnitOfMeasure) unit))) == null)
          return false;
      }
      return true;
    }

    /// <summary>
    /// Compares the units.
    /// Matches when both units are of the same type and have the same Unit property.
    /// </summary>
    public override bool MatchBase(UnitOfMeasure other)
    {
      return this.Match(other);
    }

    /// <summary>Gets the textual representation of the unit.</summary>
    protected override string ToText()
    {
      StringBuilder stringBuilder = new StringBuilder();
      List<BasicUnitOfMeasure> list1 = this.Units.Where<BasicUnitOfMeasure>((Func<BasicUnitOfMeasure, bool>) (item => item.Degree > 0)).ToList<BasicUnitOfMeasure>();
      List<BasicUnitOfMeasure> list2 = this.Units.Where<BasicUnitOfMeasure>((Func<BasicUnitOfMeasure, bool>) (item => item.Degree < 0)).ToList<BasicUnitOfMeasure>();
      if (list1.Count > 0)
        stringBuilder.Append(string.Join("_", list1.Select<BasicUnitOfMeasure, string>((Func<BasicUnitOfMeasure, string>) (item => item.Id))));
      else
        stringBuilder.Append("ONE");
      if (list2.Count > 0)
      {
        stringBuilder.Append(UnitOfMeasure.PerSeparator);
        stringBuilder.Append(string.Join("_", list2.Select<BasicUnitOfMeasure, string>((Func<BasicUnitOfMeasure, string>) (item => item.Id))));
      }
      return stringBuilder.ToString();
    }

    /// <summary>
    /// Subtracts the specified units from this composited unit.
    /// </summary>
    /// <param name="toUnits">List of units to be reduced.</param>
    /// <returns>New unit with reduction or this unit if no reduction was necessary.</returns>
    public UnitOfMeasure SubtractUnits(IEnumerable<BasicUnitOfMeasure> toUnits)
    {
      List<BasicUnitOfMeasure> units = new List<BasicUnitOfMeasure>();
      bool flag = false;
      foreach (BasicUnitOfMeasure unit in this.Units)
      {
        BasicUnitOfMeasure u = toUnits.FirstOrDefault<BasicUnitOfMeasure>((Func<BasicUnitOfMeasure, bool>) (item => item.Match((UnitOfMeasure) unit)));
        if (u != null)
        {
          flag = true;
          int num = Math.Min(u.Degree, unit.Degree);
          if (num != unit.Degree)
            units.Add((BasicUnitOfMeasure) unit.Clone(unit.Degree - num));
        }
        else
          units.Add(unit);
      }
      if (!flag)
        return (UnitOfMeasure) this;
      if (units.Count > 1)
        return (UnitOfMeasure) new CompositeUnitOfMeasure((IList<BasicUnitOfMeasure>) units);
      return (UnitOfMeasure) units.FirstOrDefault<BasicUnitOfMeasure>();
    }
  }
}
