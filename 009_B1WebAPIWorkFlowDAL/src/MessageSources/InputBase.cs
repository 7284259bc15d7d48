/*
 * Turns raw source contents into WorkFlowMessage objects for one batch. A subclass supplies the
 * raw strings through GetSourceMsgs and picks a ContentType. ProcessFileContents then sends the
 * strings to HandleXml, HandleCsv or the OnProcessInput event and stamps every resulting message
 * with the batch ID. Key settings are found by reflection on the runtime type, using a property
 * named B1ObjectKey for XML and B1ObjectKeyColumn for CSV. A subclass without that property gets
 * empty keys. Folder settings are serialized as XML attributes, while Content is excluded from
 * serialization.
 */
namespace B1WebAPI.WorkFlow.DAL.MessageSources
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;
    using System.Xml.Linq;
    using B1WebAPI.WorkFlow.DAL.Entity;

    public abstract class InputBase : MessageSource
    {

        /// <summary>
        /// Handler used only for Custom content; it receives every raw string from the source at
        /// once and returns the messages to add.
        /// </summary>
        protected delegate List<WorkFlowMessage> ProcessInput(List<string> Contents);

        protected event ProcessInput OnProcessInput;
        private string _inputFolder;
        private string _outputFolder;

        protected abstract List<string> GetSourceMsgs();

        protected InputBase()
        {
        }

        /// <summary>
        /// Errors inside the inner try produce a response with Error status. Null is returned only
        /// when something outside it fails, so callers must handle both outcomes.
        /// </summary>
        protected WorkFlowResponse ProcessFileContents(string WorkFlowBatchID)
        {
            try
            {
                log.Debug("ProcessFileContents Start" + WorkFlowBatchID);

                WorkFlowResponse resp = new WorkFlowResponse();

                resp.ResponseStatus = WorkFlowResponseStatus.OK;

                try
                {
                    log.Debug("ProcessFileContents inside" + WorkFlowBatchID);
                    List<string> files = GetSourceMsgs();

                    // An empty source yields an OK response with no messages, and the content
                    // handlers are never called.
                    if (files.Count == 0)
                        return resp;


                    switch (Content)
                    {
                        case ContentType.Xml:
                            resp.SourceMessages.AddRange(HandleXml(files));
                            break;
                        case ContentType.Csv:
                            resp.SourceMessages.AddRange(HandleCsv(files));
                            break;
                        // Custom content with no subscribed handler also ends as OK with no
                        // messages.
                        case ContentType.Custom:
                            if (OnProcessInput != null)
                                resp.SourceMessages.AddRange(OnProcessInput(files));
                            break;
                    }

                    // Stamping runs after dispatch, so messages from all three content types,
                    // including the custom handler's, carry the batch ID.
                    resp.SourceMessages.ForEach(m => m.WorkFlowBatchID = WorkFlowBatchID);
                    log.Debug("ProcessFileContents Finish" + WorkFlowBatchID);
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                    resp.ResponseStatus = WorkFlowResponseStatus.Error;
                }

                log.Debug("ProcessFileContents Return" + WorkFlowBatchID);
                return resp;
            }
            catch (Exception ex)
            {
                log.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Each string is one XML document that may yield several messages, one per selected
        /// element.
        /// </summary>
        private List<WorkFlowMessage> HandleXml(List<string> FileContents)
        {
            var Ret = new List<WorkFlowMessage>();

            var pB1ObjectKey = GetType().GetProperty("B1ObjectKey");
            string sObjectKeyName = String.Empty;
            if (pB1ObjectKey != null)
                sObjectKeyName = pB1ObjectKey.GetValue(this, null) != null ? pB1ObjectKey.GetValue(this, null).ToString() : string.Empty;

            FileContents.ForEach((string f) =>
                    {
                        // Any text before the first '<' is dropped, so "abc<Doc/>" becomes
                        // "<Doc/>". A string with no '<' reaches Parse unchanged and throws.
                        int firstTagIndex = f.IndexOf('<');

                        if (firstTagIndex > 0)
                        {
                            f = f.Remove(0, firstTagIndex);
                        }
                        var xDoc = XDocument.Parse(f);

                        IEnumerable<XElement> elements = null;
                        // With no splitter, the document's single root element becomes the one
                        // message.
                        if (string.IsNullOrWhiteSpace(SplitterXPath))
                            elements = xDoc.Elements();
                        else
                        {
                            // Each pass replaces elements, so only the last segment counts. For
                            // example, "Orders/Order" selects every Order element at any depth.
                            var paths = SplitterXPath.Split('/');
                            for (int pathIndex = 0; pathIndex < paths.Length; pathIndex++)
                                elements = xDoc.Descendants(paths[pathIndex]);
                        }

                        foreach (var element in elements)
                        {
                            string sObjKey = string.Empty;
                            // The key is the value of the first descendant with that name,
                            // excluding the element itself. For example, key name "DocNum" on
                            // <Order><DocNum>5</DocNum></Order> gives "5"; no match gives an empty
                            // key.
                            if (!string.IsNullOrWhiteSpace(sObjectKeyName))
                                sObjKey = element.Descendants(sObjectKeyName).Count() == 0 ? string.Empty : element.Descendants(sObjectKeyName).First().Value;
                            // FileName is looked up only as a direct child. Messages split from
                            // deeper elements therefore get an empty name, even when the SFTP
                            // download added FileName to the root.
                            var fileName = element.Element("FileName") != null ? element.Element("FileName").Value : string.Empty;

                            Ret.Add(new WorkFlowMessage()
                            {
                                DateCreated = DateTime.Now,
                                MessageXML = element.ToString(),
                                MessageContainer = element,
                                Archived = 0,
                                B1ObjectKey = sObjKey,
                                MessageName = fileName
                            });
                        }
                    });

            return Ret;
        }

        /// <summary>
        /// Every line becomes a message, including a header row and the empty string after a
        /// trailing newline. For example, "a;b\r\nc;d\r\n" on Windows yields three messages.
        /// </summary>
        private List<WorkFlowMessage> HandleCsv(List<string> FileContents)
        {
            var Ret = new List<WorkFlowMessage>();

            var pB1ObjectKey = GetType().GetProperty("B1ObjectKeyColumn");
            int iObjectKey = -1;
            if (pB1ObjectKey != null)
                iObjectKey = pB1ObjectKey.GetValue(this, null) != null ? int.Parse(pB1ObjectKey.GetValue(this, null).ToString()) : -1;

            FileContents.ForEach(fc =>
            {
                // Splitting uses the platform newline, so content with other line endings stays
                // one long line.
                var lines = fc.Split(new string[] { Environment.NewLine }, StringSplitOptions.None).ToList();

                lines.ForEach(l =>
                {
                    string sObjKey = string.Empty;
                    if (iObjectKey != -1)
                    {
                        // Fields are split on ';' with no quote handling. Column 1 of "A;42;x"
                        // gives "42"; a column past the end leaves the key empty.
                        var items = l.Split(';').ToArray();

                        if (iObjectKey < items.Length)
                            sObjKey = items[iObjectKey];
                    }

                    Ret.Add(new WorkFlowMessage()
                       {
                           DateCreated = DateTime.Now,
                           MessageXML = l,
                           Archived = 0,
                           B1ObjectKey = sObjKey
                       });

                }

            );
            });

            return Ret;
        }



        [XmlIgnore]
        protected abstract ContentType Content { get; }

        protected enum ContentType
        {
            Xml,
            Csv,
            Custom
        }

        [XmlAttribute]
        public string InputFolder
        {
            get { return _inputFolder; }
            set { _inputFolder = value; }
        }

        [XmlAttribute]
        public string OutputFolder
        {
            get { return _outputFolder; }
            set { _outputFolder = value; }
        }





    }

}
