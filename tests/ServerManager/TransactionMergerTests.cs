using InstallerResources = MetaDataInstaller.Properties.Resources;
using welnoTra.ServerManager.TransactionMerger;
using Xunit;

namespace Suite.Tests.ServerManager
{
    /// <summary>
    /// The merge of the "--zed" hook into SBO_SP_PostTransactionNotice (016): the database's copy
    /// is compared with the shipped stock text, and the hook goes after the "Ok" line only where
    /// the copy still matches. The database is a procedure text held in memory.
    /// </summary>
    public class TransactionMergerTests
    {
        private const string SqlOkLine = "select @error_message = N'Ok'";

        [Theory]
        [InlineData(false, SqlOkLine)]
        [InlineData(true, "error_message := N'Ok';")]
        public void StockProcedureGetsTheHookAfterTheOkLine(bool hana, string okLine)
        {
            string stock = hana ? InstallerResources.HanaProcedureOriginalText : InstallerResources.SQLProcedureOriginalText;
            var merger = new MemoryMerger(stock, stock, okLine);

            merger.DoMerge();

            Assert.Equal(stock.Replace(okLine + "\n", okLine + "\n" + ZedCode + "\n") + "\n", merger.Installed);
        }

        [Fact]
        public void UserCodeAfterTheOkLineIsKeptAndTheHookMerged()
        {
            string stock = InstallerResources.SQLProcedureOriginalText;
            string stored = stock.Replace("--\tADD\tYOUR\tCODE\tHERE", "--\tADD\tYOUR\tCODE\tHERE\nIF @object_type = '17' SELECT @error = 1");
            var merger = new MemoryMerger(stock, stored, SqlOkLine);

            merger.DoMerge();

            Assert.Contains("IF @object_type = '17' SELECT @error = 1", merger.Installed);
            Assert.Contains(ZedCode, merger.Installed);
        }

        [Fact]
        public void ProcedureChangedBeforeTheOkLineIsRefused()
        {
            string stock = InstallerResources.SQLProcedureOriginalText;
            var merger = new MemoryMerger(stock, stock.Replace("select @error = 0", "select @error = 5"), SqlOkLine);

            Assert.Throws<TransactionMergerException>(() => merger.DoMerge());
            Assert.Null(merger.Installed);
        }

        [Fact]
        public void ProcedureHoldingTheHookIsNotMergedAgain()
        {
            string stock = InstallerResources.SQLProcedureOriginalText;
            var first = new MemoryMerger(stock, stock, SqlOkLine);
            first.DoMerge();

            var again = new MemoryMerger(stock, first.Installed, SqlOkLine);

            Assert.Contains("already contains entries", Assert.Throws<TransactionMergerException>(() => again.DoMerge()).Message);
            Assert.Null(again.Installed);
        }

        private const string ZedCode = "--Zed start\nEXEC [ZED_WorkFlowMessageCreator]\n--Zed end";

        /// <summary>
        /// The merger over a procedure in memory: the base class reads the database through
        /// GetProcedureFromDatabase while it is built, so the stored text travels as its
        /// connection string.
        /// </summary>
        private class MemoryMerger : TransactionMerger
        {
            public MemoryMerger(string original, string stored, string startingLine)
                : base(original, stored, startingLine)
            {
            }

            public string Installed { get; private set; }

            protected override string GenerateZedCode()
            {
                return ZedCode;
            }

            protected override string GetProcedureFromDatabase()
            {
                return this.ConnectionString;
            }

            protected override bool InstallStoredProcedure(string procedureString)
            {
                this.Installed = procedureString;
                return true;
            }
        }
    }
}
