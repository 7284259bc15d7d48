using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace IIS7SetupUtilities.Utilities
{
    // This class uses a symmetric key algorithm (Rijndael/AES) to encrypt and 
    // decrypt data. As long as encryption and decryption routines use the same
    // parameters to generate the keys, the keys are guaranteed to be the same.
    // The class uses static functions with duplicate code to make it easier to
    // demonstrate encryption and decryption logic. In a real-life application, 
    // this may not be the most efficient way of handling encryption, so - as
    // soon as you feel comfortable with it - you may want to redesign this class.
    public static class RMEncryption
    {
        // Encrypt a string into a string using a password 
        public static string EncryptString(string InputText, string Password)
        {
            // Null or empty text or password gives an empty string instead of ciphertext, and
            // DecryptString maps an empty string back to empty, so an empty value survives a round
            // trip.
            if (InputText == null || InputText.Length == 0 || Password == null || Password.Length == 0) return "";
                // First we need to turn the input string into a byte array. 
                RijndaelManaged RijndaelCipher = new RijndaelManaged();
                // The plaintext is UTF-16; DecryptString must read with the same encoding or the
                // text comes back garbled.
                byte[] PlainText = System.Text.Encoding.Unicode.GetBytes(InputText);
                

                // Then, we need to turn the password into Key and IV 
                // We are using salt to make it harder to guess our key using a dictionary attack -
                // trying to salt should converted to a byte array via ASCII encoding because it's just a dummy string. 
				byte[] Salt = Encoding.ASCII.GetBytes(Password.Length.ToString());
                // PasswordDeriveBytes class to do this because it implements the Password-Based Key 
                // Derivation Function 1 algorithm from Public Key Crytography Standard #5.  It is a
                // tried and tested (and standard) method of turning a password into a key.
                PasswordDeriveBytes SecretKey = new PasswordDeriveBytes(Password, Salt);
                // We require keys for encryption, first 32 bytes for AES.
                // I would recommend converting  key to base64 string and storing in web.config do calulations on restart only.

                ICryptoTransform Encryptor = RijndaelCipher.CreateEncryptor(SecretKey.GetBytes(32), SecretKey.GetBytes(16));

                // Encrypt the data into a memory stream 
                MemoryStream memoryStream = new MemoryStream();
                // FlushFinalBlock writes the padded last block; the buffer must be read only after
                // it, or the ciphertext is cut short.
                CryptoStream cryptoStream = new CryptoStream(memoryStream, Encryptor, CryptoStreamMode.Write);
                cryptoStream.Write(PlainText, 0, PlainText.Length);
                cryptoStream.FlushFinalBlock();

                // Convert the encrypted stream to a printable string 
                byte[] CipherBytes = memoryStream.ToArray();
                cryptoStream.Close();
                memoryStream.Close();

                return Convert.ToBase64String(CipherBytes);
        }

        // Decrypt a string into a string using a password 
        public static string DecryptString(string InputText, string Password)
        {
            // The same password must be used as for encryption; the salt comes from its length, so
            // key and IV are derived the same way on both sides.
            if (InputText == null || InputText.Length == 0 || Password == null || Password.Length == 0) return "";
                // First we need to turn the input string into a byte array. 
                RijndaelManaged RijndaelCipher = new RijndaelManaged();
                // Throws FormatException when the stored value is not valid Base64.
                byte[] EncryptedData = Convert.FromBase64String(InputText);
                byte[] Salt = Encoding.ASCII.GetBytes(Password.Length.ToString());

                // Then, we need to turn the password into Key and IV 
                // We are using salt to make it harder to guess our key using a dictionary attack -
                // trying to salt should converted to a byte array via ASCII encoding because it's just a dummy string. 
                // PasswordDeriveBytes class to do this because it implements the Password-Based Key 
                // Derivation Function 1 algorithm from Public Key Crytography Standard #5.  It is a
                // tried and tested (and standard) method of turning a password into a key.
                PasswordDeriveBytes SecretKey = new PasswordDeriveBytes(Password, Salt);

                // Key then IV must be taken in this order, 32 bytes then 16, matching
                // EncryptString, because each GetBytes call continues the same derived stream.
                ICryptoTransform Decryptor = RijndaelCipher.CreateDecryptor(SecretKey.GetBytes(32), SecretKey.GetBytes(16));
                MemoryStream memoryStream = new MemoryStream(EncryptedData);
                CryptoStream cryptoStream = new CryptoStream(memoryStream, Decryptor, CryptoStreamMode.Read);

                StreamReader streamReader = new StreamReader(cryptoStream, System.Text.Encoding.Unicode);

                // Decrypting data
                string plainText = streamReader.ReadToEnd();
                cryptoStream.Close();
                memoryStream.Close();
                streamReader.Close();

                return plainText;
        }

        /// <summary>
        /// Builds a password of len characters drawn from 62 letters and digits; zero or a negative
        /// length gives an empty string.
        /// </summary>
        public static string RandomPassword(int len)
        {
            string[] arr = new string[62] {"A","B","C","D","E","F","G","H","I","J","K","L","M","N","O","P","Q","R","S","T","U","V","W","X","Y","Z","1","2","3","4","5","6","7","8","9","0","a","b","c","d","e","f","g","h","i","j","k","l","m","n","o","p","q","r","s","t","u","v","w","x","y","z"};
            int number = 0;
            string pword = "";

            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                byte[] buffer = new byte[4];
                for (int i = 0; i < len; i++)
                {
                    rng.GetBytes(buffer);
                    // The modulo of a 32 bit value by 62 leaves a very slight bias towards the
                    // lower indexes, since 2^32 is not a multiple of 62.
                    number = (int)(BitConverter.ToUInt32(buffer, 0) % (uint)arr.Length);
                    pword = pword + arr[number];

                }
            }
            
            return pword;
        }
	
    }
}
