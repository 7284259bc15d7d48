/*
 * Wraps the SAP Business One DI API's regular and special document line collections behind one
 * interface, so DocumentLineRemover can find and delete lines the same way in either collection.
 * Each wrapper forwards every call unchanged to the collection it was given.
 */
namespace B1ServerEnabler.CoreB1ObjectProcessors
{
    interface IB1DocumentLines
    {
        int Count { get; }
        int LineNum { get; }
        /// <summary>
        /// Takes a position in the collection; DocumentLineRemover passes 0 up to Count minus one,
        /// and LineNum then reads the line at that position.
        /// </summary>
        void SetCurrentLine(int LineNum);
        void Delete();
    }

    class B1DocumentLines: IB1DocumentLines
    {
        private SAPbobsCOM.Document_Lines lines = null;
        public B1DocumentLines(SAPbobsCOM.Document_Lines lines)
        {
            this.lines = lines;
        }

        public int Count
        {
            get { return lines.Count; }
        }

        public int LineNum
        {
            get { return lines.LineNum; }
        }

        public void Delete()
        {
            lines.Delete();
        }

        public void SetCurrentLine(int lineNum)
        {
           lines.SetCurrentLine(lineNum);
        }
    }

    class B1DocumentSpecialLines : IB1DocumentLines
    {
        private SAPbobsCOM.Document_SpecialLines lines = null;
        public B1DocumentSpecialLines(SAPbobsCOM.Document_SpecialLines lines)
        {
            this.lines = lines;
        }

        public int Count
        {
            get { return lines.Count; }
        }

        public int LineNum
        {
            get { return lines.LineNum; }
        }

        public void Delete()
        {
            lines.Delete();
        }

        public void SetCurrentLine(int lineNum)
        {
            lines.SetCurrentLine(lineNum);
        }

    }
}
