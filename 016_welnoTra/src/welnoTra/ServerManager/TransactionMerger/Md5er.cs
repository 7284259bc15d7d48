/*
 * Computes a lowercase hexadecimal MD5 fingerprint of Input, optionally after removing all
 * whitespace. The merger uses it to compare procedure lines.
 */
namespace welnoTra.ServerManager.TransactionMerger
{
    using System.Security.Cryptography;
    using System.Text;
    using System.Text.RegularExpressions;

    internal class Md5er
    {
        public string Input { get; set; }

        /// <summary>
        /// With ignoreWhiteSpace, "a b\tc" and "abc" give the same hash; without it, they give
        /// different hashes.
        /// </summary>
        public string ComputeMd5(bool ignoreWhiteSpace = false)
        {
            string input = this.Input;
            if (ignoreWhiteSpace)
            {
                input = Regex.Replace(this.Input, @"\s+", "");
            }
            return this.DoHash(input);
        }

        /// <summary>
        /// The UTF-8 bytes are hashed, and each of the 16 result bytes becomes two hex digits,
        /// giving 32 characters.
        /// </summary>
        private string DoHash(string stringInput)
        {
            byte[] data = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(stringInput));

            StringBuilder sBuilder = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }

            return sBuilder.ToString();
        }
    }
}
