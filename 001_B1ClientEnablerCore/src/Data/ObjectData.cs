/*
 * Extends B1Data with a settable object type and key, and with a protected mode that subclasses
 * can set to Update or ReadOnly.
 */
using System.Xml.Schema;

namespace B1ClientEnabler.Core.Data
{
    public class ObjectData : B1Data
    {
        private string b1ObjectType;
        private string key;
        private B1ObjectDataMode b1ObjectDataMode;

        public string B1ObjectType
        {
            get { return b1ObjectType; }
            set { b1ObjectType = value; }
        }
        public string Key
        {
            get { return key; }
            set { key = value; }
        }
        /// <summary>
        /// Reads Update until assigned, because Update is the enum's first member and the field's
        /// default.
        /// </summary>
        protected B1ObjectDataMode B1ObjectMode
        {
            get { return b1ObjectDataMode; }
            set { b1ObjectDataMode = value; }
        }

        protected enum B1ObjectDataMode { Update, ReadOnly };

        public ObjectData() : base()
        {
        }

        public ObjectData(string URI):base()
        {
        }
    }
}
