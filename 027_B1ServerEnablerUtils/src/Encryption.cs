namespace B1ServerEnabler.Utils
{
    using System.Security.Cryptography;
    using System.Text;
    using melreTro;

    /// <summary>
    /// Encrypts stored settings (connection strings, keys in appSettings) for this machine through
    /// Cryptex's Lock/Unlock, and portal tokens with a shared key through Cryptex's AES.
    /// </summary>
    public class Encryption
    {
        public string Encrypt(string plainText)
        {
            return Cryptex.Lock(plainText);
        }

        /// <summary>
        /// Decrypts a value made by Encrypt on this machine; a value stored as plain text comes
        /// back as it is.
        /// </summary>
        public string DecryptWithCode(string value)
        {
            return Cryptex.Unlock(value);
        }

        /// <summary>
        /// AES of the text under the key: the cipher key is the key's SHA-256, the IV its MD5.
        /// </summary>
        public static string AESEncryptString(string plainText, string key)
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes(key ?? string.Empty);
            using (SHA256 sha = SHA256.Create())
            using (MD5 md5 = MD5.Create())
            {
                return Cryptex.Encrypt(plainText, sha.ComputeHash(keyBytes), md5.ComputeHash(keyBytes));
            }
        }
    }
}
