/*
 * Holds the target definition records that XmlSerializer reads and writes: memory segments with
 * their channel ranges, options, defines and system files. When ChannelsSpecified is set, a
 * segment's MaxSize is computed from its channel ranges and the stored value is ignored.
 * MaxSizeSpecified then reports true, so the computed size is still serialized. MinWriteTime can
 * only be set through its text form, which also sets MinWriteTimeSpecified.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Linq;

using System.Xml;

namespace ObvaVex.Targeting
{
  public sealed class TargetSegment
  {
    public const uint DEFAULT_ALIGNMENT = 8;
    private uint maxSize;
    private bool maxSizeSpecified;
    private Duration minWriteTime;
    /// <summary>
    /// One shared empty array, so Channels is non-null until the serializer assigns a real list.
    /// </summary>
    private static readonly TargetChannelRange[] EmptyChannels = new TargetChannelRange[0];

    public TargetSegment()
    { }

    [XmlAttribute]
    public string Name
    { get; set; }

    public uint MaxSize
    {
      get
      {
        // Sums Length * Size over all ranges. For example, ranges 0..3 of size 4 and 10..11 of
        // size 2 give 4*4 + 2*2 = 20.
        if (this.ChannelsSpecified)
        {
          uint num = 0U;
          foreach (TargetChannelRange channel in this.Channels)
            num += channel.Length * channel.Size;
          return num;
        }
        return this.maxSize;
      }
      set
      {
        this.maxSize = value;
      }
    }

    [DefaultValue(0)]
    public uint ReservedSize
    { get; set; }

    [XmlIgnore]
    public bool MaxSizeSpecified
    {
      get
      {
        // Turning on ChannelsSpecified also reports MaxSize as present, even if it was never set.
        if (!this.maxSizeSpecified)
          return this.ChannelsSpecified;
        return true;
      }
      set
      {
        this.maxSizeSpecified = value;
      }
    }

    [DefaultValue(true)]
    public bool Supported
    { get; set; } = true;

    [DefaultValue(TargetSegment.DEFAULT_ALIGNMENT)]
    public uint Alignment
    { get; set; } = TargetSegment.DEFAULT_ALIGNMENT;

    [XmlArrayItem("Range", IsNullable = false)]
    public TargetChannelRange[] Channels
    { get; set; } = TargetSegment.EmptyChannels;

    [XmlIgnore]
    public bool ChannelsSpecified { get; set; }

    [XmlElement("MinWriteTime")]
    [Browsable(false)]
    public string MinWriteTimeText
    {
      get
      {
        return this.minWriteTime.ToString();
      }
      set
      {
        // Text that fails to parse sets MinWriteTimeSpecified to false.
        this.MinWriteTimeSpecified = Duration.TryParse(value, out this.minWriteTime);
      }
    }

    [XmlIgnore]
    public Duration MinWriteTime
    {
      get
      {
        return this.minWriteTime;
      }
    }

    [XmlIgnore]
    public bool MinWriteTimeSpecified { get; set; }

    public TargetChannelRange GetChannelsRange(string type)
    {
      // Returns the first range whose Type matches exactly (case-sensitive), or null when none
      // does.
      return System.Linq.Enumerable.FirstOrDefault<TargetChannelRange>((IEnumerable<TargetChannelRange>) this.Channels, (Func<TargetChannelRange, bool>) (item => item.Type == type));
    }
  }

  public sealed class TargetChannelRange
  {
    [XmlIgnore]
    public uint Length
    {
      get
      {
        // Both bounds are inclusive: Lower 2 and Upper 5 give a length of 4.
        return this.Upper - this.Lower + 1U;
      }
    }

    public uint Lower
    { get; set; }

    public uint Upper
    { get; set; }

    public uint Size
    { get; set; }

    public string Type
    { get; set; }

    public string ToText()
    {
      return this.Lower.ToString() + ".." + (object) this.Upper;
    }
  }

  public sealed class TargetOption
  {
    [XmlAttribute]
    public string Name
    { get; set; }

    [DefaultValue(true)]
    public bool Supported
    { get; set; }

    public string Value
    { get; set; }

    public TargetOption()
    {
      // Starts as true to match DefaultValue(true), since the serializer leaves out a value equal
      // to its default.
      this.Supported = true;
    }
  }

  public sealed class TargetDefine
  {
    [XmlAttribute]
    public string Name
    { get; set; }

    [XmlText]
    public string Value
    { get; set; }
  }

  public sealed class TargetSystemFile
  {
    [XmlAttribute]
    public string Name
    { get; set; }
  }
}
