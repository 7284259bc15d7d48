/*
 * Static helpers for building, querying, editing and pruning System.Xml DOM trees through XPath
 * strings, with an optional namespace manager. The Doc-named lookups evaluate the path against the
 * document's root element, while the Node-named lookups evaluate it against whatever node is
 * passed in. Most queries report a missing node as null, an empty string or false rather than
 * throwing. The pruning helpers mutate the tree in place and are recursive, so they can be run on
 * any subtree.
 */
namespace XML_UTILS
{
    using System;
    using System.Reflection;
    using System.Xml;
    using System.IO;
    using System.Resources;
    using log4net;

    /// <summary>
    /// Holds no state; every method works only on the nodes and documents passed to it.
    /// </summary>
    public static class XmlUtils
    {
        /// <summary>
        /// Creates the element through the given document so it is owned by that document, appends
        /// it as the last child of ParentNode, then sets its text.
        /// </summary>
        public static XmlNode AddDocElement(XmlDocument Document, XmlNode ParentNode, string ElementName, string Value)
        {
            var elem = Document.CreateElement(ElementName);
            ParentNode.AppendChild(elem);
            elem.InnerText = Value;
            return elem;
        }
        public static XmlNode AddDocElementNoVal(XmlDocument Document, XmlNode ParentNode, string ElementName)
        {
            var elem = Document.CreateElement(ElementName);
            ParentNode.AppendChild(elem);
            return elem;
        }
        /// <summary>
        /// Same as AddDocElement, but takes the owning document from ParentNode, so the parent must
        /// already belong to a document.
        /// </summary>
        public static XmlNode AddNodeElement(XmlNode ParentNode, string ElementName, string Value)
        {
            var elem = ParentNode.OwnerDocument.CreateElement(ElementName);
            ParentNode.AppendChild(elem);
            elem.InnerText = Value;
            return elem;
        }
        public static XmlNode AddNodeElementNoVal(XmlNode ParentNode, string ElementName)
        {
            var elem = ParentNode.OwnerDocument.CreateElement(ElementName);
            ParentNode.AppendChild(elem);
            return elem;
        }

        /// <summary>
        /// A path that matches nothing still returns true, because the node is then null and the
        /// removal step is skipped; false comes only from a null document or a failed removal.
        /// </summary>
        public static bool GetAndRemoveDocNodeByPath(XmlDocument doc, string nodePath, XmlNamespaceManager nsMgr)
        {
            if (doc == null) return false;
            var node = GetDocNodeByPath(doc, nodePath, nsMgr);
            if (node != null && node.ParentNode.RemoveChild(node) == null)
                return false;
            
            return true;
        }
        public static XmlDocument GetXmlDocFromFile(string filenamepluspath)
        {
            var doc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the file are not fetched
            // while loading.
            doc.XmlResolver = null;
            // A missing file gives null, but a file that exists and is not well-formed still makes
            // Load throw.
            if (!File.Exists(filenamepluspath))
                return null;

             doc.Load(filenamepluspath);
            return doc;
        }
        public static XmlDocument GetXmlDocFromAssembly(string filename, Assembly assembly)
        {
            var doc = new XmlDocument();
            Stream st = null;
            string [] names = assembly.GetManifestResourceNames();
            // Takes the first resource whose full name contains the given text, a case-sensitive
            // substring match, so "Config.xml" also matches "App.Resources.Config.xml"; if no name
            // matches, null is returned.
            foreach(string s in names)
            {
                if (!s.Contains(filename)) continue;
                st = assembly.GetManifestResourceStream(s);
                doc.Load(st);  
                return doc;
            }
            return null;
        }
        public static XmlNode GetDocNodeByPath(XmlDocument xml, string nodepath, XmlNamespaceManager nsMgr)
        {
            XmlNode node = null;
            if (xml == null) return node;
            // An empty path returns null instead of being passed to SelectSingleNode.
            if (nodepath == "") return node;
            
            // Evaluated from the root element, so a relative path such as "Settings/Port" looks
            // beneath the root.
            if (nsMgr == null)
                node = xml.DocumentElement.SelectSingleNode(nodepath);
            else
                node = xml.DocumentElement.SelectSingleNode(nodepath, nsMgr);
            return node;
        }
        public static string GetDocNodeInnerValue(XmlDocument xml, string nodepath, InnerNodeValueType valuetype, XmlNamespaceManager nsMgr)
        {
            XmlNode node;
            // Both a null document and a missing node give "", so callers cannot tell a missing
            // node from one with empty content.
            if (xml == null)
                return "";
            if (nsMgr == null)
            {
                node = xml.DocumentElement.SelectSingleNode(nodepath);
                if (node == null)
                    return "";
            }
            else
            {
                node = xml.DocumentElement.SelectSingleNode(nodepath, nsMgr);
                if (node == null)
                    return "";
            }
            // InnerText joins all descendant text with the markup stripped; InnerXml returns the
            // children as markup, without the node's own tag.
            switch (valuetype)
            {
                case InnerNodeValueType.invt_text:
                    return node.InnerText;
                case InnerNodeValueType.invt_xml:
                    return node.InnerXml;
                default:
                    throw new System.Exception("GetInnerNodeValue failed: unknown value for InnerNodeValueType parameter.");
            }
        }
        /// <summary>
        /// Unlike the Doc-named methods, the path is evaluated against the given node itself, which
        /// may also be an XmlDocument.
        /// </summary>
        public static bool NodePathExists(XmlNode xml, string nodepath, XmlNamespaceManager nsMgr)
        {
            if (xml == null) return false;

            if (nsMgr == null)
            {
                if (xml.SelectSingleNode(nodepath) == null)
                    return false;
            }
            else
            {
                if (xml.SelectSingleNode(nodepath, nsMgr) == null)
                    return false;
            }
            return true;
        }
        public static bool SetDocNodeInnerValue(XmlDocument xml, string nodepath, string nodeValue, InnerNodeValueType valuetype, XmlNamespaceManager nsMgr)
        {
            if (xml == null) return false;
            XmlNode node;
            if (nsMgr == null)
            {
                node = xml.DocumentElement.SelectSingleNode(nodepath);
                if (node == null)
                    return false;
            }
            else
            {
                node = xml.DocumentElement.SelectSingleNode(nodepath, nsMgr);
                if (node == null)
                    return false;
            }
            // Setting InnerText replaces all children with one escaped text node, while setting
            // InnerXml parses the value as markup, which throws if it is not well-formed.
            switch (valuetype)
            {
                case InnerNodeValueType.invt_text:
                    node.InnerText = nodeValue;
                    return true;
                case InnerNodeValueType.invt_xml:
                    node.InnerXml = nodeValue;
                    return true;
                default:
                    throw new Exception("GetInnerNodeValue failed: unknown value for InnerNodeValueType parameter.");
            }
        }
        public static XmlNode GetNodeByPath(XmlNode xml, string nodepath, XmlNamespaceManager nsMgr)
        {
            XmlNode node = null;
            if (xml == null) return node;
            if (nodepath == "") return node;

            if (nsMgr == null)
                node = xml.SelectSingleNode(nodepath);
            else
                node = xml.SelectSingleNode(nodepath, nsMgr);
            return node;
        }
        /// <summary>
        /// Applies the path relative to each direct child of parentNode in document order and
        /// returns the first node it reaches whose value equals searchValue. For example, with
        /// parent Users, path "Name" and value "bob", the result is that Name element, not the User
        /// child that holds it.
        /// </summary>
        public static XmlNode GetNodeByPathAndValue(XmlNode parentNode, string path, string searchValue, InnerNodeValueType valueType, XmlNamespaceManager nsMgr)
        {
            XmlNode result = null;
            if (parentNode == null) return result;

            XmlNode currNode;
            XmlNode targetNode;
            currNode = parentNode.FirstChild;
            while (currNode != null)
            {
                targetNode = GetNodeByPath(currNode, path, nsMgr);
                if (targetNode != null)
                {
                    // An unrecognised valueType matches nothing here, so the search returns null
                    // instead of throwing as the other value helpers do.
                    switch (valueType)
                    {
                        case InnerNodeValueType.invt_text:
                            if (targetNode.InnerText == searchValue) return targetNode;
                            break;
                        case InnerNodeValueType.invt_xml:
                            if (targetNode.InnerXml == searchValue) return targetNode;
                            break;
                    }
                }
                currNode = currNode.NextSibling;
            }
            return null;
        }
        /// <summary>
        /// The defaults let callers read plain text with no namespace manager by passing just a
        /// node and a path.
        /// </summary>
        public static string GetNodeInnerValue(XmlNode xml, string nodepath, InnerNodeValueType valuetype = InnerNodeValueType.invt_text, XmlNamespaceManager nsMgr = null)
        {
            XmlNode node;
            if (xml == null)
                return "";
            if (nsMgr == null)
            {
                node = xml.SelectSingleNode(nodepath);
                if (node == null)
                    return "";
            }
            else
            {
                node = xml.SelectSingleNode(nodepath,nsMgr);
                if (node == null)
                    return "";
            }
            switch (valuetype)
            {
                case InnerNodeValueType.invt_text:
                    return node.InnerText;
                case InnerNodeValueType.invt_xml:
                    return node.InnerXml;
                default:
                    throw new System.Exception("GetInnerNodeValue failed: unknown value for InnerNodeValueType parameter.");
            }
        }
        public static bool SetNodeInnerValue(XmlNode xml, string nodepath, string nodeValue, InnerNodeValueType valuetype, XmlNamespaceManager nsMgr)
        {
            XmlNode node;
            if (xml == null)
                return false;
            if (nsMgr == null)
            {
                node = xml.SelectSingleNode(nodepath);
                if (node == null)
                    return false;
            }
            else
            {
                node = xml.SelectSingleNode(nodepath, nsMgr);
                if (node == null)
                    return false;
            }
            switch (valuetype)
            {
                case InnerNodeValueType.invt_text:
                    node.InnerText = nodeValue;
                    return true;
                case InnerNodeValueType.invt_xml:
                    node.InnerXml = nodeValue;
                    return true;
                default:
                    throw new System.Exception("GetInnerNodeValue failed: unknown value for InnerNodeValueType parameter.");
            }

        }
        /// <summary>
        /// The same path is resolved in both documents, and both nodes must exist. Only the content
        /// is copied: the target node keeps its own tag and attributes, and its children are
        /// replaced by a reparse of the source markup.
        /// </summary>
        public static bool CopyNodesFromPath(XmlDocument sourceDoc, XmlDocument targetDoc, string startPath, XmlNamespaceManager nsMgr)
        {
            if (sourceDoc == null | targetDoc == null) return false;
            XmlNode sourceNode = GetDocNodeByPath(sourceDoc, startPath, nsMgr);
            if (sourceNode == null) return false;
            XmlNode targetNode = GetDocNodeByPath(targetDoc, startPath, nsMgr);
            if (targetNode == null) return false;
            targetNode.InnerXml = sourceNode.InnerXml;
            return true;

        }
        /// <summary>
        /// Iterates from the last child backwards and reads PreviousSibling before any removal,
        /// since a detached node no longer has siblings. One pass removes only nodes that have no
        /// children at that point, text nodes included, so an element whose children are removed
        /// stays behind empty. For example, a root holding b (containing an empty c) and d
        /// (containing text) ends up holding empty b and d.
        /// </summary>
        public static void RemoveLeafNodes(XmlNode node)
        {
            XmlNode previousNode;
            // node must not be null, since LastChild is read before any check.
            for (XmlNode childNode = node.LastChild; childNode != null; childNode = previousNode)
            {
                previousNode = childNode.PreviousSibling;
                if (childNode.HasChildNodes)
                {
                    RemoveLeafNodes(childNode);
                }
                else
                {
                    node.RemoveChild(childNode);
                }
            }
        }
        public static void RemoveChildNodeByPath(XmlNode parentNode, string childNodePath, XmlNamespaceManager nsMgr)
        {
            XmlNode childNode;
            if (nsMgr == null)
                childNode = parentNode.SelectSingleNode(childNodePath);
            else
                childNode = parentNode.SelectSingleNode(childNodePath, nsMgr);
            // Only a direct child is removed; a match deeper in the subtree is left in place
            // without error.
            if (childNode != null && childNode.ParentNode == parentNode)
                parentNode.RemoveChild(childNode);
            return;
        }
        public static void RemoveEmptyChildNodes(XmlNode parentNode)
        {
            if (parentNode == null) return;
            if (parentNode.HasChildNodes == false) return;

            XmlNode childNode;
            XmlNode nextNode;

            childNode = parentNode.FirstChild;

            // Children are cleaned first, so a node whose descendants were all removed can then be
            // removed itself.
            while (childNode != null)
            {
                RemoveEmptyChildNodes(childNode); 
                // InnerText ignores attributes, so an element that has attributes but no text is
                // removed; whitespace-only text counts as non-empty and is kept.
                if (childNode.InnerText == "")
                {
                    // The next sibling is read before RemoveChild, because a removed node's
                    // NextSibling is null and the loop would stop early.
                    nextNode = childNode.NextSibling;
                    parentNode.RemoveChild(childNode);
                    childNode = nextNode;
                } 
                else
                {
                    childNode = childNode.NextSibling;
                }
            }
            
        }
        public static void SetAllNamedAttributeValues(XmlDocument xmldoc, string attributeName, string value)
        {
            // "//@" selects every attribute with this name anywhere in the document, so all of
            // them get the same value; the name is inserted into the XPath as is.
            XmlNodeList xNodes = xmldoc.SelectNodes("//@" + attributeName);
            if (xNodes == null | xNodes.Count == 0) return ;
            foreach (XmlAttribute attrib in xNodes )
            {
                attrib.Value = value;
            }  
        }
    }

}
