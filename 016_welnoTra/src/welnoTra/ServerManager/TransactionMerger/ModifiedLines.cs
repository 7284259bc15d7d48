/*
 * Holds the start and end positions of a changed range of lines as two integers.
 */
namespace welnoTra.ServerManager.TransactionMerger
{
    internal class ModifiedLines
    {
        public int StartChange { get; set; }

        public int EndChange { get; set; }
    }
}
