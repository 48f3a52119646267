using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ObvaVex.Targeting
{
  public static class TargetsInfoManager
  {
    private static readonly List<TargetInfo> targetsInfo = new List<TargetInfo>();

    public const string tDefFileExt = ".tdef";

    /// <summary>
    /// Gets the list of known targets.
    /// </summary>
    /// <returns>I.e. list of loaded targets.</returns>
    public static List<TargetInfo> GetTargetsInfo()
    {
      return TargetsInfoManager.targetsInfo;
    }

    /// <summary>
    /// Gets information about the target with a specified filename (without path).
    /// </summary>
    /// <param name="fileName">The target filename.</param>
    /// <returns>The target information or 'null' if no such target was found.</returns>
    public static TargetInfo GetTargetInfo(string fileName)
    {
      foreach (TargetInfo targetInfo in TargetsInfoManager.targetsInfo)
      {
        if (string.Compare(fileName, targetInfo.FileName, true) == 0)
          return targetInfo;
      }
      return (TargetInfo) null;
    }

    /// <summary>
    /// Gets information about the target with a specified device model identifier.
    /// </summary>
    /// <param name="devModelId">The device model identifier.</param>
    /// <returns>The target information or <b>null</b> if no such target was found.</returns>
    public static TargetInfo GetTargetInfo(int devModelId)
    {
      foreach (TargetInfo targetInfo in TargetsInfoManager.targetsInfo)
      {
        if (targetInfo.Identity.Model.Id == devModelId)
          return targetInfo;
      }
      return (TargetInfo) null;
    }

    /// <summary>
    /// Gets information about the target with a specified device model identifier.
    /// </summary>
    /// <param name="devFamilyId">The device model family identifier.</param>
    /// <param name="devModelId">The device model identifier.</param>
    /// <returns>The target information or 'null' if no such target was found.</returns>
    public static TargetInfo GetTargetInfo(int devFamilyId, int devModelId)
    {
      foreach (TargetInfo targetInfo in TargetsInfoManager.targetsInfo)
      {
        if (targetInfo.Identity.Family.Id == devFamilyId && targetInfo.Identity.Model.Id == devModelId)
          return targetInfo;
      }
      return (TargetInfo) null;
    }

    /// <summary>
    /// Gets system firmware or boot firmware signature for a device with the specified target family and target model.
    /// </summary>
    /// <param name="devModelId">The target device model identifier (<see cref="TargetModel.Id"/>).</param>
    /// <param name="osOrBoot">The required firmware type.</param>
    /// <returns>The matching signature or 'null' when there is no matching target/family.</returns>
    public static Signature GetSignature(int devModelId, BinaryType osOrBoot)
    {
      TargetInfo targetInfo = TargetsInfoManager.GetTargetInfo(devModelId);
      return targetInfo?.Identity.Signatures.FirstOrDefault<Signature>((Func<Signature, bool>) (item => item.Type == osOrBoot));
    }

    /// <summary>
    /// Gets the binary signature.
    /// </summary>
    /// <param name="signText">The binary signature in hex format, i.e. 58F1.</param>
    /// <param name="description">Outputs the target description.</param>
    /// <returns>The matching signature or <b>null</b> when the signature cannot be found.</returns>
    public static Signature GetSignature(string signText, out string description)
    {
      return TargetsInfoManager.GetSignature(signText, new BinaryType?(), out description);
    }

    /// <summary>
    /// Gets the binary signature.
    /// </summary>
    /// <param name="signText">The binary signature in hex format, i.e. 58F1.</param>
    /// <param name="osOrBoot">The required firmware type.</param>
    /// <returns>The matching signature or <b>null</b> when the signature cannot be found.</returns>
    public static Signature GetSignature(string signText, BinaryType osOrBoot)
    {
      string description;
      return TargetsInfoManager.GetSignature(signText, new BinaryType?(osOrBoot), out description);
    }

    /// <summary>
    /// Gets the binary signature.
    /// </summary>
    /// <param name="signText">The binary signature in hex format, i.e. 58F1.</param>
    /// <param name="osOrBoot">The required firmware type.</param>
    /// <param name="description">Outputs the target description.</param>
    /// <returns>The matching signature or 'null' when the signature cannot be found.</returns>
    public static Signature GetSignature(string signText, BinaryType? osOrBoot, out string description)
    {
      foreach (TargetInfo targetInfo in TargetsInfoManager.targetsInfo)
      {
        foreach (Signature signature in targetInfo.Identity.Signatures)
        {
          if (signature.Sign == signText && (!osOrBoot.HasValue || signature.Type == osOrBoot.GetValueOrDefault()))
          {
            description = targetInfo.Identity.Description;
            return signature;
          }
        }
      }
      description = "";
      return (Signature) null;
    }

    /// <summary>
    /// Loads known targets from the specified directory.
    /// </summary>
    /// <param name="dirName">The path to target definition files.</param>
    public static void LoadTargetsInfo(string dirName)
    {
      if (!Directory.Exists(dirName))
        return;
      foreach (string file in Directory.GetFiles(dirName, "*" + TargetsInfoManager.tDefFileExt))
        TargetsInfoManager.targetsInfo.Add(TargetInfo.Load(file));
    }
  }
}
