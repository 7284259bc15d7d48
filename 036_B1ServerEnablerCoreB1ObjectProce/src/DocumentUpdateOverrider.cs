/*
 * Reads the WebAction field from the first row of a Documents business object in the XML, or from
 * ProductionOrders if Documents has none. It maps that value to the method name that
 * DocumentProcessor.GetUpdateMethodName returns. RemoveOverrideUpdateAttribute deletes the same
 * WebAction element from the XML.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace B1ServerEnabler.CoreB1ObjectProcessors
{
    class DocumentUpdateOverrider
    {
        public string UpdateMethod { get; internal set; }

        internal void DetermineUpdateOverride(XDocument xdoc)
        {
            string action = xdoc.Element("BOM")?.Element("BO")?.Element("Documents")?.Element("row")?.Element("WebAction")?.Value;

            //support for ProdOrders as they can update Quantity.  We need this in the event the alert document is built as ProdOrders vs Documents
            action = (action==null)?xdoc.Element("BOM")?.Element("BO")?.Element("ProductionOrders")?.Element("row")?.Element("WebAction")?.Value: action;

            // With no WebAction, UpdateMethod keeps its prior value, null on a new instance.
            if (action == null)
                return;

            // Matching ignores case, so Cancel, CANCEL and cancel all give Cancel; any value
            // outside the five cases throws.
            switch (action.ToLower())
            {
                case "cancel":
                    UpdateMethod = "Cancel";
                    break;
                case "close":
                    UpdateMethod = "Close";
                    break;
                case "remove":
                    UpdateMethod = "Remove";
                    break;
                case "reopen":
                    UpdateMethod = "Reopen";
                    break;
                case "update":
                    UpdateMethod = "Update";
                    break;
                default:
                    throw new B1EnablerException(string.Format("Documents only support cancel, close, remove, reopen or update actions(though not all actions are supported in all circumstances or for all document types).  A value of '{0}' was provided instead.", action));
            }

        }

        internal void RemoveOverrideUpdateAttribute(XDocument xdoc)
        {
            XElement action = xdoc.Element("BOM")?.Element("BO")?.Element("Documents")?.Element("row")?.Element("WebAction");

            // Uses the same lookup order as DetermineUpdateOverride; only the first WebAction
            // found is removed.
            action = (action == null) ? xdoc.Element("BOM")?.Element("BO")?.Element("ProductionOrders")?.Element("row")?.Element("WebAction") : action;
            if (action == null)
                return;
            
            action.Remove();
        }
    }
}
