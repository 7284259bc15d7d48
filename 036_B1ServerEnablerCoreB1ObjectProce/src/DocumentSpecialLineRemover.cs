/*
 * Reuses DocumentLineRemover for the Document_SpecialLines collection. The constructor changes the
 * XML tag searched, and the object-level delete wraps the document's SpecialLines instead of
 * Lines.
 */
namespace B1ServerEnabler.CoreB1ObjectProcessors
{
    class DocumentSpecialLineRemover: DocumentLineRemover
    {
        public DocumentSpecialLineRemover()
        {
            lineCollectionTagName = "Document_SpecialLines";
        }

        public override void DeleteLinesFromB1Document(object obj)
        {
            if (linesToDelete == null)
                return;

            IB1DocumentLines lines = new B1DocumentSpecialLines(((SAPbobsCOM.Documents)obj).SpecialLines);
            this.DeleteLinesFromB1Document(lines);
        }
    }
}
