/*
 * Wraps the XmlDocument operations used to build and read appliance XML. It creates documents with
 * a declaration and optionally an internal DTD, and appends text, empty and CDATA child elements.
 * It also finds first matches by tag name, XPath or parent name, and parses strings without
 * validation. Most members are virtual so they can be overridden.
 */
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using EapNetworkLib.EapLog;
using MPSBilling.Printers.Common;

namespace MPSBilling.Core
{
    public class DocumentHelper
    {
        /// <summary>
        /// Returns a new document whose root is the usage-collection element, with the UTF-8
        /// declaration before it; the root is also handed back through the out parameter.
        /// </summary>
        public XmlDocument CreateDocumentForUsageCollection(out XmlElement rootNodeUsageCollection)
        {
            var doc = new XmlDocument();
            var xmlDeclaration = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
            rootNodeUsageCollection = doc.CreateElement(ApplianceDefs.kUSAGE_COLLECTION);
            doc.AppendChild(rootNodeUsageCollection);
            doc.InsertBefore(xmlDeclaration, rootNodeUsageCollection);
            return doc;
        }

        /// <summary>
        /// The new document has no element yet, so docRoot is null and both InsertBefore calls
        /// append. The declaration comes first, then the document type holding dtd as its internal
        /// subset, and callers add the root afterwards.
        /// </summary>
        public virtual XmlDocument CreateDocumentWithInternalDtd(string dtd)
        {
            var doc = new XmlDocument();
            var xmlDeclaration = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
            var documentType = doc.CreateDocumentType(ApplianceDefs.kUSAGE_COLLECTION, null, null, dtd);
            var docRoot = doc.DocumentElement;
            doc.InsertBefore(xmlDeclaration, docRoot);
            doc.InsertBefore(documentType, docRoot);
            return doc;
        }

        /// <summary>
        /// Trims the value; a null value leaves the new element empty. Returns the new child.
        /// </summary>
        public virtual XmlElement AddTextNode(XmlElement toNode, string nodeName, string nodeValue, XmlDocument doc)
        {
            var nodeElement = doc.CreateElement(nodeName);
            if (nodeValue != null)
            {
                nodeElement.InnerText = nodeValue.Trim();
            }
            toNode.AppendChild(nodeElement);
            return nodeElement;
        }

        public virtual XmlElement AddElementNode(XmlNode toNode, string nodeName, XmlDocument doc)
        {
            var nodeElement = doc.CreateElement(nodeName);
            toNode.AppendChild(nodeElement);
            return nodeElement;
        }

        /// <summary>
        /// Returns the wrapping element, not the CDATA node inside it.
        /// </summary>
        public virtual XmlNode AddCdataNode(XmlNode toNode, string nodeName, string nodeValue, XmlDocument doc)
        {
            var rootElement = doc.CreateElement(nodeName);
            var node = doc.CreateNode(XmlNodeType.CDATA, nodeName, null);
            node.InnerText = nodeValue;
            rootElement.AppendChild(node);
            toNode.AppendChild(rootElement);
            return rootElement;
        }

        /// <summary>
        /// First match in document order, or null when there is none.
        /// </summary>
        public XmlElement GetFirstElementsByTagName(string tag, XmlDocument doc)
        {
            var list = doc.GetElementsByTagName(tag);
            return list.Cast<XmlElement>().FirstOrDefault();
        }

        /// <summary>
        /// Any exception, such as one from a malformed expression, is logged as a warning and
        /// turned into null; a match that is not an element also gives null.
        /// </summary>
        public XmlElement GetFirstElementsByXPath(string xpath, XmlDocument doc)
        {
            try
            {
                var xpathNodes = doc.CreateNavigator().Select(xpath);
                xpathNodes.MoveNext();
                XmlElement xmlElementRes = null;
                if (xpathNodes.Current != null)
                {
                    xmlElementRes = xpathNodes.Current.UnderlyingObject as XmlElement;
                }
                return xmlElementRes;
            }
            catch (System.Exception ex)
            {
                EapMPSBillingLog.Warn("src=Core.DocumentHelper method=GetFirstElementsByXPath message=Encountered exception - " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Returns the first tag match whose parent's name equals parentNode ignoring case, or
        /// null.
        /// </summary>
        public XmlElement GetFirstElementsByTagName(string tag, XmlDocument doc, string parentNode)
        {
            var list = doc.GetElementsByTagName(tag);
            foreach (XmlNode element in list)
            {
                if (element != null && element.ParentNode != null && 
                    element.ParentNode.Name.Equals(parentNode, System.StringComparison.InvariantCultureIgnoreCase))
                {
                    return (XmlElement)element;
                }
            }
            return null;
        }

        /// <summary>
        /// Parses with DTD processing on but no validation; the reader is closed even when loading
        /// throws.
        /// </summary>
        public XmlDocument LoadNonValidated(string doc)
        {
            using (var stringReader = new StringReader(doc))
            {
                XmlDocument xmlDocument;
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.ValidationType = ValidationType.None;
                settings.DtdProcessing = DtdProcessing.Parse;
                XmlReader reader = XmlReader.Create(stringReader, settings);
                try
                {
                    xmlDocument = new XmlDocument();
                    xmlDocument.Load(reader);
                }
                finally
                {
                    if (reader != null) reader.Close();
                }

                return xmlDocument;
            }
        }
    }
}
