/*
 * Holds one procedure line's raw text together with the MD5 hash that TransactionMerger uses to
 * compare lines.
 */
namespace welnoTra.ServerManager.TransactionMerger
{
    public class Line
    {
        public string HashValue { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// Compares hashes only. Because PopulateLineList hashes text with whitespace removed,
        /// lines that differ only in spacing match, while lines that differ in letter case do not.
        /// </summary>
        public bool compareHashValue(Line line)
        {
            return line.HashValue == this.HashValue;
        }
    }
}
