/*
 * Handles document objects in an inbound pipeline by combining two line removers, one for regular
 * lines and one for special lines, with an update overrider. ProcessInboundXML only records state
 * from the XML: which lines to delete and which update method to use. CleanupInboundXML then
 * strips the control fields, PreProcessInboundObject deletes the recorded lines from the DI API
 * object, and GetUpdateMethodName reports the chosen method. Because that state lives in the
 * fields, ProcessInboundXML must run before the others on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using B1ServerEnabler.B1ObjectXMLProcessor;
using B1ServerEnabler.Util;

namespace B1ServerEnabler.CoreB1ObjectProcessors
{
    public class DocumentProcessor : IB1ObjectProcessorEx
    {
        private DocumentLineRemover docSpecialLineRemover;
        private DocumentLineRemover docLineRemover;
        private DocumentUpdateOverrider updateOverrider;

        public DocumentProcessor()
        {
            docLineRemover = new DocumentLineRemover();
            docSpecialLineRemover = new DocumentSpecialLineRemover();
            updateOverrider = new DocumentUpdateOverrider();
        }

        public string ProcessInboundXML(string xml, string b1Type, SAPbobsCOM.Company company)
        {
 
            XDocument xdoc = XDocument.Parse(xml);

            //logic to see if we need to delete line items
            docSpecialLineRemover.DetermineLinesToDelete(xdoc);
            docLineRemover.DetermineLinesToDelete(xdoc);

            //logic to determine if this is a close/cancel/remove vs an update
            updateOverrider.DetermineUpdateOverride(xdoc);

            // Returns the original string, not the parsed copy, since nothing above edits the XML.
            return xml;
        }

        public string CleanupInboundXML(string xml)
        {
            XDocument xdoc = XDocument.Parse(xml);

            docSpecialLineRemover.RemoveDeletedLinesFromDocument(xdoc);
            docLineRemover.RemoveDeletedLinesFromDocument(xdoc);
            updateOverrider.RemoveOverrideUpdateAttribute(xdoc);

            return xdoc.ToString();
        }

        public string ProcessOutboundXML(string xml, string b1Type, SAPbobsCOM.Company company)
        {
            return xml; 
        }

        public string ProcessXMLForNew(string xml, string b1Type, SAPbobsCOM.Company company)
        {
            return xml;
        }

        public void PreProcessInboundObject(object obj)
        {

            //see if we need to delete line items
            docSpecialLineRemover.DeleteLinesFromB1Document(obj);
            // Both removers cast obj to SAPbobsCOM.Documents, unless a remover has no recorded
            // lines, in which case it returns before the cast.
            docLineRemover.DeleteLinesFromB1Document(obj);
        }

        public void ProcessInboundObject(object obj)
        {
            return;
        }

        public void ProcessOutboundObject(object obj)
        {
           return; 
        }

        public void ProcessNewObject(object obj)
        {
           return; 
        }

        public List<string> SupportedObjects()
        {
            return System.Enum.GetNames(typeof(B1DocumentTypesEnum)).ToList<string>();
        }

        public string GetUpdateMethodName()
        {
            // With no WebAction recorded this is Update; a WebAction of CLOSE gives Close.
            return updateOverrider.UpdateMethod == null ? "Update" : updateOverrider.UpdateMethod;
        }
    }
}
