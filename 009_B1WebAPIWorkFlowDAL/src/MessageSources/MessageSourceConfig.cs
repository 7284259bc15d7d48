/*
 * Holds named string settings in a NameValueCollection. Adding a name twice keeps both values, and
 * Get then returns them joined by commas; Get returns null for an unknown name.
 */
using System.Collections.Specialized;
using System.Xml.Serialization;

namespace B1WebAPI.WorkFlow.DAL.MessageSources
{
    public class MessageSourceConfig
    {
        private NameValueCollection _Values;
        public MessageSourceConfig()
        {
            Values = new NameValueCollection();
        }

        public NameValueCollection Values
        {
            get { return _Values; }
            set { _Values = value; }
        }

        public void Add(string name, string value)
        {
            Values.Add(name, value);
        }

        public string Get(string name)
        {
            return Values[name];
        }
    }
}
