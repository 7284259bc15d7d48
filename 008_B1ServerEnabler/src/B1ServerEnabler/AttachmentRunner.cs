/*
 * Declares attachment retrieval entry points: one takes an absolute entry and line number and
 * returns a stream, the other takes a string and returns a string.
 */
using System.IO;
using B1ServerEnabler.Util;
using B1ServerEnabler.Config;
using System.Web;
namespace B1ServerEnabler
{
    public class AttachmentRunner
    {

        public Stream RetrieveAttachmentAsStream(long absoluteEntry, int lineNumber)
        {
            return default(Stream);
        }
        public string RetrieveAttachmentAsBase64String(string p)
        {
            return default(string);
        }
    }
}
