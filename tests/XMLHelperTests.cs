/*
 * Tests of XMLHelper: the settings file beside the library's DLL, the queries on a loaded
 * document and the static helpers, and the builders that create elements along a path.
 */
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Xunit;

namespace TordeLio.CommonMiddleware.CommonUtility.Net.Tests {
    public class XMLHelperTests {
        #region Settings file

        [Fact]
        public void SettingsFileIsReadUpdatedAndSaved() {
            // The file goes beside the library's DLL because LoadXmlFileInAppPath looks for the
            // given name there.
            string filePath = Path.Combine(Path.GetDirectoryName(typeof(XMLHelper).Assembly.Location), "TestSettings.xml");
            File.WriteAllText(filePath, "<Configurations><Port>COM1</Port><Baud>9600</Baud></Configurations>");
            var helper = new XMLHelper();
            helper.LoadXmlFileInAppPath("TestSettings.xml");
            Assert.Equal("COM1", helper.ReadFromConfig("Port"));
            // A key that is not in the document reads as an empty string, not null.
            Assert.Equal(string.Empty, helper.ReadFromConfig("Parity"));
            Assert.True(helper.UpdateConfig("Port", "COM3"));
            Assert.Equal("COM3", helper.ReadFromConfig("Port"));
            Assert.Equal("COM3", XDocument.Load(filePath).Root.Element("Port").Value);
            Assert.Equal("9600", XDocument.Load(filePath).Root.Element("Baud").Value);
            File.Delete(filePath);
        }

        [Fact]
        public void WithoutADocumentReadGivesEmptyAndUpdateGivesFalse() {
            var helper = new XMLHelper();
            // Loading a name that does not exist leaves XDoc null and throws nothing.
            helper.LoadXmlFileInAppPath("NoSuchSettings.xml");
            Assert.Null(helper.XDoc);
            Assert.Equal(string.Empty, helper.ReadFromConfig("Port"));
            Assert.False(helper.UpdateConfig("Port", "COM3"));
        }

        #endregion

        #region Queries

        [Fact]
        public void QueriesFindElementsAndAttributes() {
            // XDoc is assigned directly, so these queries need no file.
            var helper = new XMLHelper { XDoc = XDocument.Parse("<Root><Item id=\"1\" /><Item id=\"2\" /></Root>") };
            // The first matching Item is used, so this gives "1" and not "2". A missing attribute
            // (515) or a missing element (516) both give an empty string.
            Assert.Equal("1", helper.GetXmlElementValue("/Root/Item", "id"));
            Assert.Equal(string.Empty, helper.GetXmlElementValue("/Root/Item", "name"));
            Assert.Equal(string.Empty, helper.GetXmlElementValue("/Root/None", "id"));
            Assert.Equal(1, helper.GetXmlElementCount("Root"));
            Assert.Equal("Root", helper.GetXmlElements("Root").Single().Name.LocalName);
            Assert.Equal(2, helper.GetXmlElementCount("Root/Item"));
            Assert.Equal(new[] { "1", "2" }, helper.GetXmlElements("Root/Item").Select(item => (string)item.Attribute("id")));
        }

        [Fact]
        public void StaticHelpersReadAndWriteElements() {
            XElement root = XMLHelper.Parse("<Root><Item id=\"1\" /><Item /><Other /></Root>");
            // SingleChild returns the first of Root's three children here, the Item with id 1.
            XElement item = XMLHelper.SingleChild(root);
            Assert.Equal("1", XMLHelper.GetAttribute(item, (XName)"id"));
            Assert.Null(XMLHelper.GetAttribute(item, (XName)"name"));
            Assert.Equal("none", XMLHelper.GetAttribute(item, "name", "none"));
            // A non-string value is stored as its text, "5".
            XMLHelper.SetAttribute(item, "name", 5);
            Assert.Equal("5", item.Attribute("name").Value);
            // Only children named Item are counted, two of three. A null parent gives an empty
            // sequence (533), and SingleChild of null gives null (534).
            Assert.Equal(2, XMLHelper.ChildNodes(root, "Item").Count());
            Assert.Empty(XMLHelper.ChildNodes(null, "Item"));
            Assert.Null(XMLHelper.SingleChild(null));
            // An empty namespace manager is enough, because "Other" has no prefix.
            var namespaces = new XmlNamespaceManager(new NameTable());
            Assert.Equal("Other", XMLHelper.SelectElement(root, "Other", namespaces).Name.LocalName);
        }

        #endregion

        #region Builders

        [Fact]
        public void GenerateXPathXmlElementsCreatesTheMissingElements() {
            var document = new XmlDocument();
            // Leading and trailing slashes are ignored. Both elements are new here, and both get
            // id="1".
            XMLHelper.GenerateXPathXmlElements(document, "/Root/Item/", "Item", "id", "1");
            Assert.Equal("<Root id=\"1\"><Item id=\"1\" /></Root>", document.OuterXml);
            // On this second call both elements already exist and are reused: Root is left as it
            // was, and only Item gains name="a".
            XMLHelper.GenerateXPathXmlElements(document, "Root/Item", "Item", "name", "a");
            Assert.Equal("<Root id=\"1\"><Item id=\"1\" name=\"a\" /></Root>", document.OuterXml);
        }

        [Fact]
        public void GenerateNodeFromXPathGivesTheLastElementOfANewDocument() {
            // Each call builds its own new document. A path with or without a leading slash gives
            // the same nesting of empty elements, and the deepest one is returned.
            XmlNode node = new XMLHelper().GenerateNodeFromXPath("a/b");
            Assert.Equal("b", node.Name);
            Assert.Equal("<a><b /></a>", node.OwnerDocument.OuterXml);
            node = new XMLHelper().GenerateNodeFromXPath("/a/b/c");
            Assert.Equal(XmlNodeType.Element, node.NodeType);
            Assert.Equal("<a><b><c /></b></a>", node.OwnerDocument.OuterXml);
        }

        #endregion
    }
}
