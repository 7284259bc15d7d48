/*
 * Finds document lines flagged with a DeleteLine field of True in inbound XML, records their
 * LineNum values, strips those lines and every DeleteLine field from the XML, and deletes the
 * matching lines from a DI API document object. DetermineLinesToDelete fills the shared list that
 * DeleteLinesFromB1Document reads, so it must run first on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using B1ServerEnabler.Util;

namespace B1ServerEnabler.CoreB1ObjectProcessors
{
    class DocumentLineRemover
    {
        protected List<int> linesToDelete = null;
        /// <summary>
        /// Only the first element with this name anywhere in the document is used; a subclass sets
        /// its own name here.
        /// </summary>
        protected string lineCollectionTagName = "Document_Lines";

        protected IEnumerable<XElement> GetLinesToDelete(XElement linesElement)
        {
            // The match is case-sensitive, so a value of true does not mark a line.
            return  from line in linesElement.Elements()
                    from field in line.Elements()
                    where field.Name == "DeleteLine" && field.Value == "True"
                    select line;
                    
        }

        public virtual void DetermineLinesToDelete(XDocument xdoc)
        {
            XElement linesElement = (from elem in xdoc.Descendants(lineCollectionTagName)
                                    select elem).FirstOrDefault();

            if (linesElement != null)
            {
                IEnumerable<XElement> linesToDelete = GetLinesToDelete(linesElement);
                if (linesToDelete != null && linesToDelete.Any())
                    this.linesToDelete = (from linetoDelete in linesToDelete
                                          select Int32.Parse(linetoDelete.Element("LineNum").Value)).ToList<int>();
            }
        }

        public virtual void RemoveDeletedLinesFromDocument(XDocument xdoc)
        {
            XElement linesElement = (from elem in xdoc.Descendants(lineCollectionTagName)
                                     select elem).FirstOrDefault();

            if (linesElement != null)
            {
                IEnumerable<XElement> linesToDelete = GetLinesToDelete(linesElement);
                if (linesToDelete != null && linesToDelete.Any())
                    linesToDelete.Remove();

                // Also drops DeleteLine fields set to False, so none remain in the XML.
                linesElement.Descendants("DeleteLine").Remove();
             
            }
        }


        public virtual void DeleteLinesFromB1Document(object obj)
        {
            if (linesToDelete == null)
                return;

            IB1DocumentLines lines = new B1DocumentLines(((SAPbobsCOM.Documents)obj).Lines);
            DeleteLinesFromB1Document(lines);
        }

        protected virtual void DeleteLinesFromB1Document(IB1DocumentLines lines)
        {
            foreach (int linesToDeleteIter in linesToDelete)
            {
                // Each requested number rescans from position 0 and stops at the first matching
                // LineNum, so it deletes at most one line.
                for (int linesIter = 0, linesIterLength = lines.Count; linesIter < linesIterLength; linesIter++)
                {
                    lines.SetCurrentLine(linesIter);
                    if (lines.LineNum == linesToDeleteIter)
                    {
                        lines.Delete();
                        break;
                    }
                }
            }
        }
    }

}
