/*
 * Reads settings from the appSettings and connectionStrings sections, converts each to a typed
 * value and caches it per instance, so later reads of the same name skip the configuration lookup.
 * Each typed getter follows the same path: check the cache and the cached object's type, otherwise
 * fetch the raw string through ReadAppSettings, apply the default or parse, store the result under
 * the lock and return it. A missing setting throws unless a default is passed. A name is bound to
 * the type of its first read, so reading it later through a getter of another type throws.
 */
namespace Portals.Shared.ReportEnabler.Configuration
{
  using System;
  using System.Collections.Generic;
  using System.Text;
  using System.Configuration;

  public abstract class AppSettingsReader
  {
    #region Private constants

    /// <summary>
    /// Prepended to connection-string names to form their cache keys, so a connection string and an
    /// app setting with the same name get separate entries.
    /// </summary>
    private const string CONNECTION_STRING_PREFIX = "Zed.ConnectionString.";
    #endregion
    #region Private fields

    /// <summary>
    /// This is a plain Dictionary, and every read and write locks on it. Through the static Config
    /// instance it is shared by all requests.
    /// </summary>
    private readonly Dictionary<string, object> configCache = new Dictionary<string, object>();
    #endregion
    #region Constructor

    /// <summary>
    /// Protected, so only subclasses can be created; the cache starts empty and fills on first
    /// reads.
    /// </summary>
    protected AppSettingsReader()
    {
    }
    #endregion
    #region Private methods

    /// <summary>
    /// Returns null for an absent key only when allowNull is true; otherwise it throws
    /// ArgumentNullException naming the key. The typed getters pass true exactly when they have a
    /// default to fall back on.
    /// </summary>
    private string ReadAppSettings(string propName, bool allowNull)
    {
      string settingValue = ConfigurationManager.AppSettings[propName];

      if (settingValue == null && !allowNull)
        throw (new ArgumentNullException("AppSetting '" + propName + "' cannot be null."));
      
      return settingValue;
    }

    /// <summary>
    /// Callers treat null as a miss. The miss check here and the later store in each getter are
    /// separate locked steps, so two threads can both miss and both write the value they read.
    /// </summary>
    private object GetCachedObject(string propName)
    {
      lock (configCache)
      {
        if (!configCache.ContainsKey(propName))
          return null;
        else
          return configCache[propName];
      }
    }
    #endregion

    #region Protected methods

    /// <summary>
    /// With a defaultValue, a missing key yields that default, which is then cached; with null the
    /// key is required. An empty string in the config counts as present and is returned as is.
    /// </summary>
    protected string GetStringProperty(string propName, string defaultValue)
    {
      object cachedValue = GetCachedObject(propName);

      // The type test makes a name first cached by another getter, for example as an int, fail
      // here instead of being cast.
      if (cachedValue != null)
      {
        if (cachedValue is string)
          return (string)cachedValue;
        else
          throw new Exception("Cached property '" + propName + "' is not a string.");
      }

      string retValue = ReadAppSettings(propName, defaultValue != null);
      if (retValue == null)
        retValue = defaultValue;

      lock (configCache) configCache[propName] = retValue;

      return retValue;
    }

    protected string GetStringProperty(string propName)
    {
      return GetStringProperty(propName, null);
    }

    /// <summary>
    /// Converts with ASCIIEncoding, so "AB" gives {65, 66} and characters outside ASCII become '?'
    /// (63). The same array instance is cached and returned to every caller, so changing its
    /// contents changes what later reads get.
    /// </summary>
    protected byte[] GetBinaryProperty(string propName, byte[] defaultValue)
    {
      object cachedValue = GetCachedObject(propName);

      if (cachedValue != null)
      {
        if (cachedValue is byte[])
          return (byte[])cachedValue;
        else
          throw new Exception("Cached property '" + propName + "' is not binary.");
      }

      string valueString = ReadAppSettings(propName, defaultValue != null);
      byte[] retValue = (valueString == null) ? null : new System.Text.ASCIIEncoding().GetBytes(valueString);
      if (retValue == null)
        retValue = defaultValue;

      lock (configCache) configCache[propName] = retValue;

      return retValue;
    }

    protected byte[] GetBinaryProperty(string propName)
    {
      return GetBinaryProperty(propName, null);
    }

    /// <summary>
    /// bool.Parse accepts "true" or "false" in any letter case, ignoring surrounding whitespace;
    /// "1" or "yes" becomes the wrapped exception below. Only FormatException is wrapped, so a
    /// missing required key surfaces as ArgumentNullException.
    /// </summary>
    protected bool GetBooleanProperty(string propName, bool? defaultValue)
    {
      object cachedValue = GetCachedObject(propName);

      if (cachedValue != null)
      {
        if (cachedValue is bool)
          return (bool)cachedValue;
        else
          throw new Exception("Cached property '" + propName + "' is not a boolean.");
      }

      try
      {
        string valueString = ReadAppSettings(propName, defaultValue.HasValue);
        // The cast of defaultValue is reached only for a missing value, and ReadAppSettings has
        // already thrown then unless defaultValue has a value.
        bool retValue = (valueString == null) ? (bool)defaultValue : bool.Parse(valueString);
        
        lock (configCache) configCache[propName] = retValue;

        return retValue;
      }
      catch (FormatException fex)
      {
        throw new Exception("AppSetting '" + propName + "' is not defined as a parsable boolean.", fex);
      }
    }

    protected bool GetBooleanProperty(string propName)
    {
      return GetBooleanProperty(propName, null);
    }

    /// <summary>
    /// int.Parse uses the current culture; "1000" gives 1000, while "3000000000" overflows Int32.
    /// ArgumentNullException derives from ArgumentException, so a missing required key is also
    /// caught here and reported as not parsable.
    /// </summary>
    protected int GetIntegerProperty(string propName, int? defaultValue)
    {
      object cachedValue = GetCachedObject(propName);

      if (cachedValue != null)
      {
        if (cachedValue is int)
          return (int)cachedValue;
        else
          throw new Exception("Cached property '" + propName + "' is not an integer.");
      }

      try
      {
        string valueString = ReadAppSettings(propName, defaultValue.HasValue);
        int retValue = (valueString == null) ? (int)defaultValue : int.Parse(valueString);

        lock (configCache) configCache[propName] = retValue;

        return retValue;
      }
      catch (ArgumentException aex)
      {
        throw new Exception("AppSetting '" + propName + "' is not defined as a parsable integer (Int32).", aex);
      }
      catch (OverflowException oex)
      {
        throw new Exception("AppSetting '" + propName + "' is not defined as a parsable integer (Int32).", oex);
      }
      catch (FormatException fex)
      {
        throw new Exception("AppSetting '" + propName + "' is not defined as a parsable integer (Int32).", fex);
      }
    }

    protected int GetIntegerProperty(string propName)
    {
      return GetIntegerProperty(propName, null);
    }

    /// <summary>
    /// Same flow as GetIntegerProperty with long.Parse, so values up to 9,223,372,036,854,775,807
    /// fit.
    /// </summary>
    protected long GetLongProperty(string propName, long? defaultValue)
    {
      object cachedValue = GetCachedObject(propName);

      if (cachedValue != null)
      {
        if (cachedValue is long)
          return (long)cachedValue;
        else
          throw new Exception("Cached property '" + propName + "' is not a long.");
      }

      try
      {
        string valueString = ReadAppSettings(propName, defaultValue.HasValue);
        long retValue = (valueString == null) ? (long)defaultValue : long.Parse(valueString);

        lock (configCache) configCache[propName] = retValue;

        return retValue;
      }
      catch (ArgumentException aex)
      {
        throw new Exception("AppSetting '" + propName + "' is not defined as a parsable long.", aex);
      }
      catch (OverflowException oex)
      {
        throw new Exception("AppSetting '" + propName + "' is not defined as a parsable long.", oex);
      }
      catch (FormatException fex)
      {
        throw new Exception("AppSetting '" + propName + "' is not defined as a parsable long.", fex);
      }
    }

    protected long GetLongProperty(string propName)
    {
      return GetLongProperty(propName, null);
    }

    /// <summary>
    /// decimal.Parse follows the current culture's decimal separator, so "12.5" reads as 12.5 only
    /// where '.' is that separator.
    /// </summary>
    protected decimal GetDecimalProperty(string propName, decimal? defaultValue)
    {
      object cachedValue = GetCachedObject(propName);

      if (cachedValue != null)
      {
        if (cachedValue is decimal)
          return (decimal)cachedValue;
        else
          throw new Exception("Cached property '" + propName + "' is not a decimal.");
      }

      try
      {
        string valueString = ReadAppSettings(propName, defaultValue.HasValue);
        decimal retValue = (valueString == null) ? (decimal)defaultValue : decimal.Parse(valueString);

        lock (configCache) configCache[propName] = retValue;

        return retValue;
      }
      catch (ArgumentException aex)
      {
        throw new Exception("AppSetting '" + propName + "' is not defined as a parsable decimal.", aex);
      }
      catch (OverflowException oex)
      {
        throw new Exception("AppSetting '" + propName + "' is not defined as a parsable decimal.", oex);
      }
      catch (FormatException fex)
      {
        throw new Exception("AppSetting '" + propName + "' is not defined as a parsable decimal.", fex);
      }
    }

    protected decimal GetDecimalProperty(string propName)
    {
      return GetDecimalProperty(propName, null);
    }

    /// <summary>
    /// Reads connectionStrings rather than appSettings and has no default. The cache key carries
    /// CONNECTION_STRING_PREFIX, while error messages use the bare name.
    /// </summary>
    protected string GetConnectionString(string connectionStringName)
    {
      object cachedValue = GetCachedObject(CONNECTION_STRING_PREFIX + connectionStringName);

      if (cachedValue != null)
      {
        if (cachedValue is string)
          return (string)cachedValue;
        else
          throw new Exception("Cached property '" + connectionStringName + "' is not a string.");
      }

      string retValue = System.Configuration.ConfigurationManager.ConnectionStrings[connectionStringName].ConnectionString;

      if (retValue == null)
        throw (new ArgumentNullException("ConnectionString '" + connectionStringName + "' cannot be null."));

      lock (configCache) configCache[CONNECTION_STRING_PREFIX + connectionStringName] = retValue;

      return retValue;
    }

    /// <summary>
    /// T is unconstrained, so a non-enum T fails in Enum.Parse with the wrapped ArgumentException.
    /// For an enum T, defaultValue != null is always true, so a missing key returns defaultValue.
    /// </summary>
    protected T GetEnumProperty<T>(string propName, T defaultValue)
    {
      object cachedValue = GetCachedObject(propName);
      if (cachedValue != null)
      {
        if (cachedValue is T)
          return (T)cachedValue;
        else
          throw new Exception("Cached property '" + propName + "' is not a " + typeof(T).Name + ".");
      }

      try
      {
        string valueString = ReadAppSettings(propName, defaultValue != null);
        // Enum.Parse matches names case-sensitively, and also accepts numeric strings and
        // comma-separated names combined by bitwise OR.
        T retValue = (valueString == null) ? defaultValue : (T)Enum.Parse(typeof(T), valueString);

        lock (configCache) configCache[propName] = retValue;

        return retValue;
      }
      catch (ArgumentNullException anex)
      {
        // ArgumentNullException derives from ArgumentException, so its handler must come first;
        // both give the same message.
        throw new Exception("AppSetting '" + propName + "' is not defined as a parsable enum value of " + typeof(T).Name + ".", anex);
      }
      catch (ArgumentException aex)
      {
        throw new Exception("AppSetting '" + propName + "' is not defined as a parsable enum value of " + typeof(T).Name + ".", aex);
      }
    }
    #endregion
  }
}
