/*
 * Maps user-defined table names to adjusted names through an ordered list of name formats.
 * InitialiseUDTPrefixes reads the company's user table names and registers the formats;
 * GetUDTPrefix then applies the first format that matches the name, or returns the name unchanged.
 * The lists are static, so all callers share them.
 */
using log4net;
using System;
using System.Collections.Generic;

namespace melriNex.Helpers
{
  public class UDTComplianceHelper
  {
    protected static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    static List<KeyValuePair<string, string>> UDTPrefixs = new List<KeyValuePair<string, string>>();

    static List<UDTNameFormat> UDTNameFormats = new List<UDTNameFormat>();

    static List<string> UDTNames = new List<string>();

    /// <summary>
    /// The name is upper-cased before matching, so StartsWith must be upper case to ever match.
    /// </summary>
    private class UDTNameFormat
    {
      public enum ModifyType
      {
        PrePend,
        Replace,
        Append
      }
      public string Modifier { get; set; }

      public string StartsWith { get; set; }

      public ModifyType Modify { get; set; }

      public UDTNameFormat(string Modifier, string StartsWith, ModifyType Modify)
      {
        log.Debug("UDTNameFormat");
        this.Modifier = Modifier;
        this.StartsWith = StartsWith;
        this.Modify = Modify;
      }

      public string GetUDT(string UDT)
      {
        log.Debug("GetUDT");
        switch (Modify)
        {
          case ModifyType.Append:
            return UDT + Modifier;
          case ModifyType.PrePend:
            return Modifier + UDT;
          case ModifyType.Replace:
            // Replace changes every occurrence, not just the prefix: with StartsWith Z_ and
            // Modifier ZEDS_, z_portalapps becomes ZEDS_PORTALAPPS. Append and PrePend keep the
            // original case.
            return UDT.ToUpper().Replace(StartsWith, Modifier);
        }
        return UDT;
      }

      public bool Match(string UDT)
      {
        log.Debug("Match");
        return UDT.ToUpper().StartsWith(StartsWith);
      }
    }

    /// <summary>
    /// Formats are tried in registration order, so the _PORTAL rule is checked before the Z_ rule.
    /// </summary>
    public static void InitialiseUDTPrefixes()
    {
      log.Debug("InitialiseUDTPrefixes");
      for (int i = 0; i < dorneNoMenuOption.oThisCompany.UserTables.Count; i++)
        UDTNames.Add(dorneNoMenuOption.oThisCompany.UserTables.Item(i).TableName);

      //PortalApps
      SetUDTPrefix("_PORTALAPPS", "ZEDS_", "_PORTAL", UDTNameFormat.ModifyType.Replace);
      SetUDTPrefix("_PORTALAPPS", "ZEDS_", "Z_", UDTNameFormat.ModifyType.Replace);
    }

    public static string GetUDTPrefix(string UDT)
    {
      log.Debug("GetUDTPrefix");
      // Find returns only the first matching format; a name that matches none comes back
      // unchanged.
      UDTNameFormat UDTNameFormat = UDTNameFormats.Find(x => x.Match(UDT));
      if (UDTNameFormat != null) return UDTNameFormat.GetUDT(UDT);
      return UDT;
    }

    private static void SetUDTPrefix(string VerifyUDT, string Prefix, string StartsWith, UDTNameFormat.ModifyType Modify)
    {
      log.Debug("SetUDTPrefix");
      UDTNameFormats.Add(new UDTNameFormat(Prefix, StartsWith, Modify));
    }
  }
}
