/*
 * Splits composite B1 object keys written as '~'-separated text into typed parts, and joins typed
 * parts back into one string. GetKeyPattern gives one letter per part for the few object types
 * with composite keys: S for a string and L for a long. Types it does not list keep the whole text
 * as a single part. The string overload of ConvertKeyToArray parses the type name
 * case-insensitively and hands off to the enum overload.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using log4net;
using SAPbobsCOM;

namespace B1ServerEnabler.Mappers
{
    class KeyConverter
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// An unknown type name makes Enum.Parse throw ArgumentException before the key is looked
        /// at.
        /// </summary>
        public static Object[] ConvertKeyToArray(string key, string b1ObjectTypeString)
        {
            BoObjectTypes b1ObjectType = (BoObjectTypes)Enum.Parse(typeof(BoObjectTypes), b1ObjectTypeString, true);

            return ConvertKeyToArray(key, b1ObjectType);
        }

        public static Object[] ConvertKeyToArray(string key, BoObjectTypes b1ObjectType)
        {
            string pattern = GetKeyPattern(b1ObjectType);
            if (pattern == null)
            {
                // Single-part keys are neither split nor parsed, so "12~3" stays one string part.
                return new Object[] { key };
            }
            char[] patternChars = pattern.ToCharArray();

            char[] splitters = { '~' };
            string[] keyParts = key.Split(splitters);

            // The number of parts must equal the pattern length; oBankPages has "SL", so "ACC1~7"
            // passes while "ACC1" or "A~B~C" throws.
            if (keyParts.Length != patternChars.Length)
            {
                throw new Exception("The key [" + key + "] did not match expected pattern of [" + pattern + "].");
            }
            // Each part takes the type its pattern letter gives; e.g. key "ACC1~7" with pattern
            // "SL" yields {"ACC1", 7L}.
            Object[] returnKey = new Object[patternChars.Length];
            for (int i = 0; i < patternChars.Length; i++)
            {
                if (patternChars[i] == 'L') //Long
                {
                    try
                    {
                        // long.Parse uses the current culture; text such as "7x" or a number
                        // outside the long range throws, is logged, and is rethrown with the
                        // failing part in the message.
                        returnKey[i] = long.Parse(keyParts[i]);
                    }
                    catch (Exception e)
                    {
                        log.Error(e);
                        throw new Exception("Failed to convert key part [" + keyParts[i] + "] to a long", e);
                    }
                }
                else if (patternChars[i] == 'S') //string
                {
                    returnKey[i] = keyParts[i];
                }
                else
                {
                    // Patterns come only from GetKeyPattern, whose letters are all S or L, so this
                    // branch is reached only if a new pattern adds another letter.
                    throw new Exception("The key pattern code of [" + patternChars[i] + "] was not recognized.  Only S and L can be used.");
                }
            }
            return returnKey;
        }

        /// <summary>
        /// Appends each part's ToString with no separator, so {"ACC1", 7L} becomes "ACC17"; an
        /// empty array gives an empty string.
        /// </summary>
        public static string ConvertKeyArrayToString(Object[] keys)
        {
            StringBuilder sb = new StringBuilder();

            foreach (Object key in keys)
            {
                sb.Append(key.ToString());
            }

            return sb.ToString();
        }

        /// <summary>
        /// Every type not listed returns null, which ConvertKeyToArray treats as a single-part key.
        /// </summary>
        public static string GetKeyPattern(BoObjectTypes b1ObjectType)
        {
            String keyPattern = null;
            switch (b1ObjectType)
            {
                case BoObjectTypes.oAccountSegmentationCategories:
                    keyPattern = "LS";
                    break;
                case BoObjectTypes.oAlternateCatNum:
                    keyPattern = "SSS";
                    break;
                case BoObjectTypes.oBankPages:
                    keyPattern = "SL";
                    break;
                case BoObjectTypes.oDynamicSystemStrings:
                    keyPattern = "SSS";
                    break;
                case BoObjectTypes.oSalesTaxAuthorities:
                    keyPattern = "SL";
                    break;
                case BoObjectTypes.oSpecialPrices:
                    keyPattern = "SS";
                    break;
                case BoObjectTypes.oStockTakings:
                    keyPattern = "SS";
                    break;
                case BoObjectTypes.oUserFields:
                    keyPattern = "SL";
                    break;
                case BoObjectTypes.oUserKeys:
                    keyPattern = "SL";
                    break;
                case BoObjectTypes.oUserQueries:
                    keyPattern = "LL";
                    break;
                default:
                    keyPattern = null;
                    break;
            }
            return keyPattern;
        }
    }


}
