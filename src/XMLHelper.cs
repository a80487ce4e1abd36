/*
 * Wraps one XML settings document, loaded into an XDocument, together with the file path it came
 * from, plus static helpers for LINQ to XML and XmlDocument trees. LoadXmlFileInAppPath sets both
 * filePath and xDoc. The instance readers use xDoc and UpdateConfig writes xDoc back to filePath,
 * so loading (or setting XDoc and FilePath) must come first. Settings live as child elements of a
 * Configurations element, and the XPath builders create missing elements along a slash-separated
 * path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Xml.XPath;

namespace TordeLio.CommonMiddleware.CommonUtility.Net {
    /// <summary>
    /// This class is a generic class for reading and/writing
    /// the element and attributes in xml file
    /// </summary>
    public class XMLHelper {
        #region PrivateAttributes

        /// <summary>
        /// Target of UpdateConfig's save; set by LoadXmlFileInAppPath or through FilePath.
        /// </summary>
        private string filePath = string.Empty;

        /// <summary>
        /// Null until a load succeeds or XDoc is set. ReadFromConfig and UpdateConfig check for
        /// that; the other instance readers do not.
        /// </summary>
        private XDocument xDoc;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the file path. 
        /// This is the path where the xml file is available
        /// accessible. A Set function is added in order to support direct 
        /// assignment from caller
        /// </summary>
        /// <value>The file path.</value>
        public string FilePath {
            get {
                return filePath;
            }
            set {
                filePath = value;
            }
        }

        /// <summary>
        /// Property path to return the xml document
        /// </summary>
        public XDocument XDoc {
            get {
                return xDoc;
            }
            set {
                xDoc = value;
            }
        }

        #endregion

        #region PublicMethods

        /// <summary>
        /// Loads the XML file in application path.
        /// </summary>
        /// <param name="fileNameInAppPath">The file name in application path to load xml from.</param>
        public void LoadXmlFileInAppPath(string fileNameInAppPath) {
            try {
                // Cleared first, so that after any failure XDoc is null and no earlier document is
                // later saved over the new filePath.
                xDoc = null;
                // Get the application's base directory
                string codeBase = Assembly.GetExecutingAssembly().CodeBase;
                // CodeBase is a file URI, and UriBuilder.Path gives its path part still escaped.
                // It is unescaped to turn sequences such as %20 back into spaces before use as a
                // file path.
                UriBuilder uri = new UriBuilder(codeBase);
                string directoryPath = Uri.UnescapeDataString(uri.Path);
                // Path.GetDirectoryName will return the directory of probing path URL  
                filePath = Path.GetDirectoryName(directoryPath);
                // The file is looked up beside the executing assembly, e.g. a name of
                // "Settings.xml" resolves next to the DLL itself.
                filePath = Path.Combine(filePath, fileNameInAppPath);

                // Any failure is swallowed and leaves xDoc null. Callers must check XDoc to know
                // whether loading worked.
                xDoc = XDocument.Load(filePath);
            }
            catch (ArgumentException) {
            }
            catch (PathTooLongException) {
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Gets the attribute.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public static string GetAttribute(XElement element, XName name) {
            // Returns null when the attribute is absent, unlike GetXmlElementValue, which returns
            // an empty string.
            var attribute = element.Attribute(name);
            if (attribute != null) {
                return attribute.Value;
            }
            return null;
        }

        /// <summary>
        /// Sets the attribute.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        public static void SetAttribute(XElement element, XName name, object value) {
            element.SetAttributeValue(name, value);
        }

        /// <summary>
        /// Gets the attribute.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="name">The name.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns></returns>
        public static string GetAttribute(XElement element, string name, string defaultValue) {
            // The string converts implicitly to an XName, so the name carries no namespace.
            var ret = GetAttribute(element, name);
            return ret ?? defaultValue;
        }

        /// <summary>
        /// Gets the XML element value by element name and attribute name.
        /// </summary>
        /// <param name="xPath">The x path.</param>
        /// <param name="attributeName">Name of the attribute.</param>
        /// <returns></returns>
        public string GetXmlElementValue(string xPath, string attributeName) {
            string value = string.Empty;
            // Only the first element matching the XPath is used; a missing element or attribute
            // yields an empty string.
            var element = xDoc.XPathSelectElement(xPath);
            if (element != null) {
                var attribute = element.Attribute(attributeName);
                if (attribute != null) {
                    value = attribute.Value;
                }
            }
            return value;
        }

        /// <summary>
        /// Gets the XML element count.
        /// </summary>
        /// <param name="xPath">The x path.</param>
        /// <returns></returns>
        public int GetXmlElementCount(string xPath) {
            int count = 0;
            var elements = xDoc.XPathSelectElements(xPath);
            count = elements.Count();
            return count;
        }

        /// <summary>
        /// Generates XPath XML elements.
        /// </summary>
        /// <param name="xmlDocument">The xml document.</param>
        /// <param name="xpath">The xpath.</param>
        /// <param name="nodeName">Name of the node.</param>
        /// <param name="attrName">Name of the attribute.</param>
        /// <param name="attrVal">The attribute value.</param>
        /// <returns></returns>
        public static XmlDocument GenerateXPathXmlElements(XmlDocument xmlDocument, string xpath, string nodeName, string attrName, string attrVal) {
            // Starts at the document node so that the first path segment finds or becomes the root
            // element.
            XmlNode parent = xmlDocument;
            if (xmlDocument != null && !string.IsNullOrEmpty(xpath)) {
                string[] xpaths = xpath.Split('/');
                string currentXPath = string.Empty;
                // Segments are taken in order and joined into a growing absolute path, so
                // "Root/Item" looks up "/Root" and then "/Root/Item". Empty segments from leading,
                // trailing or doubled slashes are skipped.
                foreach (string singleXpath in xpaths) {
                    if (!string.IsNullOrEmpty(singleXpath)) {
                        currentXPath += "/" + singleXpath.Trim();
                        XmlNode xmlnode = xmlDocument.SelectSingleNode(currentXPath);
                        if (xmlnode == null) {
                            // When attrName is given, every element created along the way gets the
                            // attribute, not only the one named nodeName.
                            xmlnode = xmlDocument.CreateElement(singleXpath);
                            if (attrName != null) {
                                var attr = xmlDocument.CreateAttribute(attrName);
                                attr.Value = attrVal;
                                xmlnode.Attributes.Append(attr);
                            }
                            parent.AppendChild(xmlnode);
                        }
                        else if (singleXpath == nodeName && attrName != null) {
                            var attr = xmlDocument.CreateAttribute(attrName);
                            attr.Value = attrVal;
                            xmlnode.Attributes.Append(attr);
                        }
                        // Only a created element is appended; one that already exists keeps its place.
                        parent = xmlnode;
                    }
                }
            }
            // The same document is returned after being changed in place; a null document or empty
            // path returns it unchanged.
            return xmlDocument;
        }

        /// <summary>
        /// Gets the xml element collection from xml path.
        /// </summary>
        /// <param name="xPath">The x path.</param>
        /// <returns></returns>
        public IEnumerable<XElement> GetXmlElements(string xPath) {
            IEnumerable<XElement> elements = xDoc.XPathSelectElements(xPath);
            return elements;
        }

        /// <summary>
        /// Reads the value from config.
        /// </summary>
        /// <param name="element">The element name whose value needs to be retrieved</param>
        /// <returns>The configuration as string if it was found 
        /// otherwise empty string</returns>
        public string ReadFromConfig(string element) {
            string configValue = string.Empty;
            if (xDoc != null) {
                // Looks at any depth under any Configurations element and takes the first match;
                // a missing setting leaves the empty string.
                var setting = xDoc.Descendants("Configurations").Descendants(element).FirstOrDefault();
                if (setting != null) {
                    configValue = setting.Value;
                }
            }
            return configValue;
        }

        /// <summary>
        /// Updates the configuration corresponding to the element name.
        /// </summary>
        /// <param name="element">Name of the element</param>
        /// <param name="value">new value for the element</param>
        /// <returns> true if element was found and attribute was
        /// updated otherwise false</returns>
        public bool UpdateConfig(string element, string value) {
            try {
                if (xDoc != null) {
                    // Only a root element named Configurations is used, so unlike ReadFromConfig
                    // the value is written as its direct child. SetElementValue adds the child if
                    // missing, replaces its content if present and removes it when value is null.
                    var configElement = xDoc.Element("Configurations");
                    if (configElement != null) {
                        configElement.SetElementValue(element, value);
                        // Saving rewrites the whole file at filePath.
                        xDoc.Save(filePath);
                    }
                    // Returns true whenever a document is loaded, even if there was no
                    // Configurations root and nothing was saved. False means there was no document
                    // or an ArgumentException was raised.
                    return true;
                }
            }
            catch (ArgumentException) {
            }
            return false;
        }

        /// <summary>
        /// Parses the specified XML string and retuns XElement
        /// </summary>
        /// <param name="xml">The XML string to be parsed</param>
        /// <returns>An XElement</returns>
        public static XElement Parse(string xml) {
            return XElement.Parse(xml);
        }

        /// <summary>
        /// Returns collection of child XElements
        /// </summary>
        /// <param name="element">Parent XContainer</param>
        /// <param name="name">The Xname</param>
        /// <returns>A collection of xelements</returns>
        public static IEnumerable<XElement> ChildNodes(XContainer element, XName name) {
            // A null container gives an empty list, so callers can enumerate without a null check.
            if (element != null) {
                return element.Elements(name);
            }
            return new List<XElement>();
        }

        /// <summary>
        /// Returns the first child node element
        /// </summary>
        /// <param name="element">The parent XContainer</param>
        /// <returns>A XElement</returns>
        public static XElement SingleChild(XContainer element) {
            // Take(1) keeps SingleOrDefault from throwing when there are several children, so the
            // result is the first child element or null.
            return (element == null) ? null : element.Elements().Take(1).SingleOrDefault();
        }

        /// <summary>
        /// Returns an XElement based on element name
        /// </summary>
        /// <param name="element">The parent XNode</param>
        /// <param name="expression">The element name</param>
        /// <param name="namespaceManager">The namespace manager</param>
        /// <returns>The element of type XElement</returns>
        public static XElement SelectElement(XNode element, string expression, IXmlNamespaceResolver namespaceManager) {
            return element.XPathSelectElement(expression, namespaceManager);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Generates the node from X path.
        /// </summary>
        /// <param name="xpath">The xpath.</param>
        /// <returns></returns>
        public XmlNode GenerateNodeFromXPath(string xpath) {
            // Starts from a new empty document and asks for element nodes by passing attr as
            // false.
            var doc = new XmlDocument();
            return GenerateNodeFromXPath(doc, doc, xpath, false);
        }

        /// <summary>
        /// Generates the node from X path.
        /// </summary>
        /// <param name="doc">The doc.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="xpath">The xpath.</param>
        /// <param name="attr">if set to <c>true</c> [attr].</param>
        /// <returns></returns>
        private XmlNode GenerateNodeFromXPath(XmlDocument doc, XmlNode parent, string xpath, bool attr) {
            // Works recursively: the path is stripped of outer slashes and split, the first
            // segment is found under parent or created there, and the rest is handled from that
            // node. For "a/b" it handles "a", then "b", and the empty remainder then returns the
            // node for "b".
            var xpaths = xpath.Trim('/').Split('/');
            if (xpaths.Length == 0) {
                return parent;//base case
            }
            string nodeName = xpaths[0];
            if (string.IsNullOrEmpty(nodeName)) {
                return parent;//base case
            }
            XmlNode xmlnode = parent.SelectSingleNode(nodeName);
            if (xmlnode == null) {
                // attr decides whether a missing segment becomes an attribute of parent or a child
                // element.
                if (attr) {
                    var attrNode = doc.CreateAttribute(nodeName);
                    xmlnode = parent.Attributes.Append(attrNode);
                }
                else {
                    xmlnode = parent.AppendChild(doc.CreateElement(nodeName));
                }
            }
            // Rebuilds the remaining path from every segment after the first.
            var newXPath = string.Join("/", xpaths, 1, xpaths.Length - 1);
            return GenerateNodeFromXPath(doc, xmlnode, newXPath, attr);
        }
        #endregion

    }
}
