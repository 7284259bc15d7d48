using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace melreTro {

    /// <summary>
    /// Two schemes: Lock/Unlock bind data to this machine through DPAPI, Encrypt/Decrypt use a
    /// caller-supplied key and IV.
    /// </summary>
    public sealed class Cryptex
    {
        /// <summary>
        /// Additional entropy will be used by the ProtectedData.Protect and
        /// Unprotect methods.
        /// </summary>
        private static byte[] additional_entropy = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        /// <summary>
        /// Encrypts the given string.
        /// </summary>
        /// <param name="text">String to encrypt.</param>
        /// <returns>Cryptographic string. Null if failed.</returns>
        public static string Lock(string text)
        {
            // Unicode here must match the decoding in Unlock, or round-tripped text comes back
            // garbled.
            byte[] text_hex = Encoding.Unicode.GetBytes(text);

            try
            {
                // LocalMachine scope lets any account on this computer unprotect, but the value
                // cannot be read on another machine.
                var protected_text_hex = ProtectedData.Protect(
                            text_hex,
                            additional_entropy,
                            DataProtectionScope.LocalMachine);
                // The "enc:" prefix marks protected values so Unlock can pass plain stored values
                // through unchanged.
                return "enc:" + Convert.ToBase64String(protected_text_hex);
            }
            catch (CryptographicException)
            {
                // Failure yields null, not an exception; callers must check before storing the
                // result.
                return null;
            }

        }

        /// <summary>
        /// Decrypts the string encrypted with Lock().
        /// </summary>
        /// <param name="text">Data encrypted with Lock().</param>
        /// <returns>Plain text. Returns null if failed.</returns>
        public static string Unlock(string text)
        {
            // Null or unprefixed text is returned as is, so settings saved before encryption still
            // load.
            if (text == null || !text.StartsWith("enc:")) return text;
            text = text.Remove(0, 4);
            // Runs outside the try, so malformed Base64 throws FormatException rather than
            // returning null.
            byte[] protected_text_hex = Convert.FromBase64String(text);

            try
            {
                byte[] text_hex = ProtectedData.Unprotect(
                            protected_text_hex,
                            additional_entropy,
                            DataProtectionScope.LocalMachine);
                return Encoding.Unicode.GetString(text_hex);
            }
            catch (CryptographicException)
            {
                // Data protected on another machine lands here and returns null.
                return null;
            }
        }



        private static byte[] savedIV = Encoding.ASCII.GetBytes("@1B2c3D4e5F6g7H8");
        /// <summary>
        /// ASCII encoding turns non-ASCII characters into '?' before encryption, so they do not
        /// survive the round trip.
        /// </summary>
        public static string Encrypt(string originalStr, byte[] passKey, byte[] initVector)
        {
            // Encode the string
            byte[] strBytes = System.Text.Encoding.ASCII.GetBytes(originalStr);
            // Prepare the streams:
            byte[] encrypted = new byte[0];
            using (MemoryStream memoryStream = new MemoryStream(strBytes.Length))
            using (RijndaelManaged rijndaelCSP = new RijndaelManaged())
            using (ICryptoTransform encryptor =
                rijndaelCSP.CreateEncryptor((byte[])passKey.Clone(), (byte[])initVector.Clone()))
            using (CryptoStream cryptoStream =
                new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
            {
                // Write the data and make it do the encoding
                cryptoStream.Write(strBytes, 0, strBytes.Length);
                // FlushFinalBlock writes the padded last block; reading the stream before it would
                // drop that block.
                cryptoStream.FlushFinalBlock();
                encrypted = memoryStream.ToArray();
            }
            // Return the encrypted data ase string:
            return Convert.ToBase64String(encrypted);
        }

        public static string Decrypt(string encryptedStr, byte[] passKey, byte[] initVector)
        {
            // Decode the string from Base64:
            var strBytes = Convert.FromBase64String(encryptedStr);
            // Initialize stream and create decoder
            var decryptedBytes = new byte[strBytes.Length];
            // Plaintext is never longer than ciphertext, so a buffer of the ciphertext length
            // always suffices; totalRead trims the padding.
            int totalRead = 0;
            using (RijndaelManaged rijndaelCSP = new RijndaelManaged())
            using (MemoryStream memoryStream = new MemoryStream(strBytes))
            using (ICryptoTransform decryptor =
                rijndaelCSP.CreateDecryptor((byte[])passKey.Clone(), (byte[])initVector.Clone()))
            using (CryptoStream cryptoStream =
                new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
            {
                int read;
                // Read may return fewer bytes than asked, so the loop continues until zero.
                while ((read = cryptoStream.Read(decryptedBytes, totalRead, decryptedBytes.Length - totalRead)) > 0)
                    totalRead += read;
            }
            // Convert decrypted data into a string & return it:
            return System.Text.Encoding.ASCII.GetString(decryptedBytes, 0, totalRead);
        }


    }
}
