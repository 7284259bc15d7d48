/*
 * A StringWriter whose Encoding reports UTF-8, so XmlSerializer writes a utf-8 declaration instead
 * of utf-16.
 */
using System.IO;
using System.Text;

namespace B1ExpensePortal.BLL.CCImport
{
    public class Utf8StringWriter : StringWriter
    {
        public override Encoding Encoding
        {
            get
            {
                return Encoding.UTF8;
            }
        }

        public Utf8StringWriter()
            : base() { }

        public Utf8StringWriter(StringBuilder sb)
            : base(sb) { }
    }
}
