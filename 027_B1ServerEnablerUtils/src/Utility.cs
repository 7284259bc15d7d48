namespace B1ServerEnabler.Utils
{
    using System;
    using System.Security.Cryptography;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml;

    /// <summary>
    /// XML and hashing helpers of the enabler. LoadXmlDocument, GetXPathStringValue and
    /// SetXPathStringValue are melreTro.Utility's.
    /// </summary>
    public class Utility : melreTro.Utility
    {
        /// <summary>
        /// The transaction types of the B1 transaction notification (add, update, delete, cancel,
        /// close), by the letter B1 passes.
        /// </summary>
        public enum SBOTransactionTypeEnum
        {
            A,
            U,
            D,
            C,
            L
        }

        /// <summary>
        /// Matches a b1Link attribute (b1Link:editLink="...") or the xmlns:b1Link declaration, with
        /// the whitespace before it.
        /// </summary>
        private static readonly Regex SboLinkRegex = new Regex(@"\s+(xmlns:b1Link|b1Link:[\w.\-]+)\s*=\s*(""[^""]*""|'[^']*')");

        /// <summary>
        /// Removes the b1Link markup the enabler adds for display, so the text is plain business
        /// object XML again. Text without such markup comes back unchanged.
        /// </summary>
        public static string StripSboLinks(string xml)
        {
            return xml == null ? null : SboLinkRegex.Replace(xml, string.Empty);
        }

        public static bool TestForXPathMatch(XmlDocument doc, string xpath)
        {
            return doc.SelectSingleNode(xpath) != null;
        }

        /// <summary>
        /// Hashes the text with the named algorithm (MD5, SHA1, SHA256, SHA384, SHA512) and the
        /// salt, and returns Base64 of the hash followed by the salt. Without a salt a random one
        /// of 4 to 8 bytes is made.
        /// </summary>
        public static string ComputeHash(string plainText, string hashAlgorithm, byte[] saltBytes = null)
        {
            if (saltBytes == null)
            {
                using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                {
                    byte[] size = new byte[1];
                    rng.GetBytes(size);
                    saltBytes = new byte[4 + size[0] % 5];
                    rng.GetBytes(saltBytes);
                }
            }

            byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
            byte[] saltedText = new byte[plainBytes.Length + saltBytes.Length];
            Buffer.BlockCopy(plainBytes, 0, saltedText, 0, plainBytes.Length);
            Buffer.BlockCopy(saltBytes, 0, saltedText, plainBytes.Length, saltBytes.Length);

            byte[] hash;
            using (HashAlgorithm algorithm = CreateAlgorithm(hashAlgorithm))
            {
                hash = algorithm.ComputeHash(saltedText);
            }

            byte[] hashWithSalt = new byte[hash.Length + saltBytes.Length];
            Buffer.BlockCopy(hash, 0, hashWithSalt, 0, hash.Length);
            Buffer.BlockCopy(saltBytes, 0, hashWithSalt, hash.Length, saltBytes.Length);
            return Convert.ToBase64String(hashWithSalt);
        }

        /// <summary>
        /// True when the text hashed with the salt carried in hashValue gives hashValue again; an
        /// empty hashValue never matches.
        /// </summary>
        public static bool VerifyHash(string plainText, string hashAlgorithm, string hashValue)
        {
            if (string.IsNullOrEmpty(hashValue)) return false;

            byte[] hashWithSalt = Convert.FromBase64String(hashValue);
            int hashSize;
            using (HashAlgorithm algorithm = CreateAlgorithm(hashAlgorithm))
            {
                hashSize = algorithm.HashSize / 8;
            }
            if (hashWithSalt.Length < hashSize) return false;

            byte[] saltBytes = new byte[hashWithSalt.Length - hashSize];
            Buffer.BlockCopy(hashWithSalt, hashSize, saltBytes, 0, saltBytes.Length);
            return hashValue == ComputeHash(plainText, hashAlgorithm, saltBytes);
        }

        private static HashAlgorithm CreateAlgorithm(string hashAlgorithm)
        {
            HashAlgorithm algorithm = HashAlgorithm.Create(hashAlgorithm);
            if (algorithm == null)
            {
                throw new ArgumentException("Unknown hash algorithm: " + hashAlgorithm, "hashAlgorithm");
            }
            return algorithm;
        }
    }
}
