/*
 * Holds a three-part version number whose setters go through the base entity's SetProperty, and
 * converts it to and from a 12-byte array, dotted text and one integer. The static GetBytes reuses
 * TryParse to turn dotted text straight into bytes, and the byte-array constructor reads the same
 * layout the instance GetBytes writes.
 */
namespace ObvaVex.Targeting
{
  using ObvaVex.Components.Entities;
  using System;
  using System.Collections.Generic;

  public class VersionInfo : NotificableEntity
  {
    uint majorVersion = 0, minorVersion = 0, buildVersion = 0;

    /// <summary>
    /// Weights the parts by 10000 and 1000, so 1.2.3 gives 10000 + 2000 + 3 = 12003.
    /// </summary>
    public uint IntegerVersion => MajorVersion * 10000 + MinorVersion * 1000 + BuildVersion;


    public uint MajorVersion
    {
      get { return majorVersion; }
      set { SetProperty(ref majorVersion, value); }
    }

    public uint MinorVersion
    {
      get { return minorVersion; }
      set { SetProperty(ref minorVersion, value); }
    }

    public uint BuildVersion
    {
      get { return buildVersion; }
      set { SetProperty(ref buildVersion, value); }
    }


    public VersionInfo(uint major = 0, uint minor = 0, uint build = 0)
    {
      MajorVersion = major;
      MinorVersion = minor;
      BuildVersion = build;
    }

    /// <summary>
    /// Reads three uint values at offsets 0, 4 and 8 in the machine's byte order, so the array
    /// needs at least 12 bytes; BitConverter throws on a shorter or null array.
    /// </summary>
    public VersionInfo(byte[] byteArray)
    {
      MajorVersion = BitConverter.ToUInt32(byteArray, 0);
      MinorVersion = BitConverter.ToUInt32(byteArray, 4);
      BuildVersion = BitConverter.ToUInt32(byteArray, 8);
    }

    public byte[] GetBytes()
    {
      // Collects major, minor and build as 4 bytes each, giving the 12-byte layout the byte-array
      // constructor reads back.
      var value = new List<byte>();

      //Add major version
      value.AddRange(BitConverter.GetBytes(Convert.ToUInt32(MajorVersion)));

      //Add minor version
      value.AddRange(BitConverter.GetBytes(Convert.ToUInt32(MinorVersion)));

      //Add build version
      value.AddRange(BitConverter.GetBytes(Convert.ToUInt32(BuildVersion)));

      return value.ToArray();
    }

    public static bool TryParse(string versionString, out VersionInfo versionInfo)
    {
      versionInfo = null;
      var versionParts = versionString.Split('.');
      if (versionParts.Length != 3)
        return false;

      var major = 0U;
      var minor = 0U;
      var build = 0U;

      //Parse the version values
      if (!uint.TryParse(versionParts[0], out major))
        return false;
      if (!uint.TryParse(versionParts[1], out minor))
        return false;
      if (!uint.TryParse(versionParts[2], out build))
        return false;

      //Construct the version
      versionInfo = new VersionInfo { MajorVersion = major, MinorVersion = minor, BuildVersion = build };
      return true;
    }

    public static byte[] GetBytes(string version)
    {
      if (TryParse(version, out VersionInfo v))
        return v.GetBytes();
      // Null means TryParse rejected the text.
      return null;
    }

    public override string ToString()
    {
      return $"{MajorVersion}.{MinorVersion}.{BuildVersion}";
    }
  }
}
