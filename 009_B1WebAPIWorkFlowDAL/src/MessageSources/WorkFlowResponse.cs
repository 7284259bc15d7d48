/*
 * An XDocument whose root element, WorkFlowResponse, carries the Status, SynchKey, Error and
 * StackTrace children plus any body elements. Most properties read and write those children
 * directly. SourceMessages and RelatedInfoData are plain fields that are not stored in the XML.
 * Only the declaration constructor, and the two that chain to it, set those fields and create
 * SynchKey. The element-based properties need a root named WorkFlowResponse.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using B1WebAPI.WorkFlow.DAL.Entity;
using System.Text;

namespace B1WebAPI.WorkFlow.DAL.MessageSources
{
    public class WorkFlowResponse : XDocument
    {
        private List<WorkFlowMessage> _SourceMessages;
        private string _RelatedInfoData;

        public WorkFlowResponse() : this(new XDeclaration("1.0", "utf-8", "yes"), new XElement("WorkFlowResponse")) { }
        /// <summary>
        /// The body is added after the chained constructor has finished, so it comes after the
        /// SynchKey element created there.
        /// </summary>
        public WorkFlowResponse(XElement body) : this(new XDeclaration("1.0", "utf-8", "yes"),new XElement("WorkFlowResponse")) { this.Element("WorkFlowResponse").Add(body); }
        public WorkFlowResponse(XDeclaration declaration, params object[] content)
            : base(declaration, content) {
                SourceMessages = new List<WorkFlowMessage>();
                RelatedInfoData = string.Empty;
                // This creates an empty SynchKey element as the root's first child; the content
                // passed in must include a WorkFlowResponse element, or the lookup returns null
                // and the call throws.
                SynchKey = string.Empty;
        }
        /// <summary>
        /// This constructor and the copy constructor skip that setup, so SourceMessages and
        /// RelatedInfoData stay null.
        /// </summary>
        public WorkFlowResponse(params object[] content) : base(content) { }

        public WorkFlowResponse(XDocument other)
            : base(other) { }

        public virtual IEnumerable<XElement> ResponseBody
        {
            // The getter returns the document's top-level element, which is the root itself, while
            // the setter adds the given elements inside the root.
            get { return this.Elements(); }
            set { this.Element("WorkFlowResponse").Add(value); }
        }

        public virtual string ResponseBodyToString
        {
            get 
            {
                StringBuilder sb = new StringBuilder();
                // Every child of the root is included, Status and SynchKey too, one element per
                // line.
                foreach (var item in this.Element("WorkFlowResponse").Elements())
                {
                    sb.AppendLine(item.ToString());
                }
                return sb.ToString();
            }
        }

        public WorkFlowResponseStatus ResponseStatus
        {
            get 
            {
                // A missing Status element reads as NotSet, and so does any text other than "OK"
                // or "Error".
                string statusText = this.Element("WorkFlowResponse").Element("Status") != null ? this.Element("WorkFlowResponse").Element("Status").Value : WorkFlowResponseStatus.NotSet.ToString();

                if (statusText == WorkFlowResponseStatus.OK.ToString())
                    return WorkFlowResponseStatus.OK;
                else if (statusText == WorkFlowResponseStatus.Error.ToString())
                    return WorkFlowResponseStatus.Error;
                else
                    return WorkFlowResponseStatus.NotSet;
            }
            set 
            {
                if (this.Element("WorkFlowResponse").Element("Status") == null)
                {
                    XElement status = new XElement("Status") { Value = value.ToString() };
                    // SynchKey also uses AddFirst, so whichever is set later comes first; with the
                    // default constructor Status ends up ahead of SynchKey.
                    this.Element("WorkFlowResponse").AddFirst(status);
                }
                else
                {
                    this.Element("WorkFlowResponse").Element("Status").Value = value.ToString();
                }
                
            }
        }

        public string ErrorMessage
        {
            get
            {
                // Returns the whole element markup, such as "<Error>text</Error>", not just its
                // text, and throws when no Error element exists.
                return this.Element("WorkFlowResponse").Element("Error").ToString();
            }
            set
            {
                XElement ErrMsg = new XElement("Error") { Value = value };
                // Each assignment appends a new Error element; earlier ones stay, and the getter
                // returns the first.
                this.Element("WorkFlowResponse").Add(ErrMsg);
            }
        }

        public string StackTrace
        {
            get
            {
                return this.Element("WorkFlowResponse").Element("StackTrace").ToString();
            }
            set
            {
                XElement ErrorStackTrace = new XElement("StackTrace") { Value = value.ToString() };
                this.Element("WorkFlowResponse").Add(ErrorStackTrace);
            }
        }

        public List<WorkFlowMessage> SourceMessages
        {
            get { return _SourceMessages; }
            set { _SourceMessages = value; }
        }

        public string RelatedInfoData
        {
            get { return _RelatedInfoData; }
            set { _RelatedInfoData = value; }
        }

        public string SynchKey
        {
            get
            {
                // Throws if there is no SynchKey element; the declaration constructor always
                // creates one.
                return this.Element("WorkFlowResponse").Element("SynchKey").Value;
            }
            set
            {
                // When the element is missing, it is created holding the given value.
                if (this.Element("WorkFlowResponse").Element("SynchKey") == null)
                {
                    XElement synch = new XElement("SynchKey") { Value = value };
                    this.Element("WorkFlowResponse").AddFirst(synch);
                }
                else
                {
                    this.Element("WorkFlowResponse").Element("SynchKey").Value = value;
                }
            }
        }
    }
}
