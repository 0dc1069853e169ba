/*
 * Tests the property-bag view models: JSON text parsed into a tree, XML files loaded in the
 * background, and the error messages when a file is missing or broken. They also cover name and
 * value filters together with FindItem, the editing of leaf values, export to XML and JSON and
 * reading the result back, namespaces in the XML of a single item, the XSD view mode, and
 * TextSearchFinder. Every test gets its own temporary folder, made in the constructor and deleted
 * in Dispose. LoadFile waits by polling until the load has added its first status message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using dorsato.ToolBox;
using iJsonBrowser;
using iPropertyBagExplorer.Search;
using iPropertyBagExplorer.viewmodel;
using Newtonsoft.Json.Linq;
using Xunit;

namespace iPropertyBagExplorer.Tests
{
    /// <summary>
    /// One class, so that its tests run one after the other: the view mode is shared by every
    /// PropertyBagVM.
    /// </summary>
    public class PropertyBagTests : IDisposable
    {
        private const string Json = "{\"name\":\"x\",\"n\":5,\"ok\":true,\"none\":null,\"list\":[1,{\"k\":\"v\"}]}";
        private const string Xml =
            "<order xmlns:x=\"urn:x\" id=\"7\">open<x:line x:qty=\"2\">Pen</x:line><note/><line>a &lt; b</line></order>";

        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder under a fresh
        /// GUID and files never clash between tests.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public PropertyBagTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            // The delete is recursive because the tests leave exported files inside the folder.
            Directory.Delete(_dir, true);
        }

        private static PropertyBagVM JsonBag(string json)
        {
            // The container name "Root container" comes back as the root element name of an XML
            // export, as the encoded-names test checks.
            return new PropertyBagVM(new PropertyBagContainer { Name = "Root container", PropertyBag = iJson2PropertyBag.ParseJsonString(json) });
        }

        private static PropertyBagItemVM Child(PropertyBagItemVM item, string name)
        {
            // Single throws when no child or more than one child has the name, so a wrong or
            // duplicated name fails the test here.
            return item.Children.Single(c => c.NodeName == name);
        }

        /// <summary>Sets the path as the open dialog does and waits for the load's last message.</summary>
        private PropertyBagVM LoadFile(string fileName, string text)
        {
            string path = Path.Combine(_dir, fileName);
            // A null text writes no file, which gives the missing-file case.
            if (text != null) File.WriteAllText(path, text);
            var vm = new PropertyBagVM { XmlFilePath = path };
            // Setting XmlFilePath starts the load. The loop polls at most 200 times at 50 ms,
            // about ten seconds, and stops once the first status message shows; after the timeout
            // it still returns, so the test's own asserts then fail.
            for (int i = 0; i < 200 && vm.Status.StatusMessages.Count == 0; i++) Thread.Sleep(50);
            return vm;
        }

        [Fact]
        public void JsonText_GivesTheTreeUnderRoot()
        {
            PropertyBagVM vm = JsonBag(Json);

            // The tree root is named "Root", not after the container.
            Assert.Equal("Root", vm.Root.NodeName);
            Assert.Equal(new[] { "name", "n", "ok", "none", "list" }, vm.Root.Children.Select(c => c.NodeName));
            PropertyBagItemVM n = Child(vm.Root, "n");
            Assert.Equal("5", n.StringValue);
            Assert.Equal("Int64", n.ValueTypeName);
            Assert.Equal("Integer", n.SourceDataTypeName);
            Assert.Null(Child(vm.Root, "none").StringValue);
            PropertyBagItemVM list = Child(vm.Root, "list");
            Assert.Equal(new[] { "[0]", "[1]" }, list.Children.Select(c => c.NodeName));
            Assert.Equal("v", Child(Child(list, "[1]"), "k").StringValue);
            // The eight items are the five top-level values plus [0], [1] and k; the two bags are
            // list and [1].
            Assert.Equal(8, vm.Root.ItemsCount);
            Assert.Equal(2, vm.Root.BagsCount);
        }

        [Fact]
        public void JsonText_WithNoObjectOrArray_IsRefused()
        {
            // Cut-off text and a bare scalar such as 42 must both throw.
            Assert.ThrowsAny<Exception>(() => iJson2PropertyBag.ParseJsonString("{\"a\":"));
            Assert.ThrowsAny<Exception>(() => iJson2PropertyBag.ParseJsonString("42"));
            Assert.ThrowsAny<Exception>(() => iJson2PropertyBag.ParseJsonString("{\"a\": [1, 2"));
            Assert.ThrowsAny<Exception>(() => iJson2PropertyBag.ParseJsonString("[1,2"));
        }

        [Fact]
        public void XmlFile_LoadsAsXml_AttributesFirstThenElements()
        {
            PropertyBagVM vm = LoadFile("order.xml", Xml);

            Assert.Equal(PropertyBagSourceType.Xml, vm.BagSourceType);
            Assert.Equal(iTaskStatus.success, vm.Status.StatusObject.Status);
            PropertyBagItemVM order = Child(vm.Root, "order");
            // The attributes xmlns:x and id come first, then the elements x:line, note and line;
            // the text "open" does not become a child.
            Assert.Equal(new[] { "xmlns:x", "id", "x:line", "note", "line" }, order.Children.Select(c => c.NodeName));
            Assert.True(Child(order, "id").IsXmlAttribute);
            PropertyBagItemVM line = Child(order, "x:line");
            Assert.Equal("x:qty", line.Children.Single().NodeName);
            Assert.Equal("Element", line.SourceDataTypeName);
            // The value is the decoded text, so the entity &lt; reads as "<".
            Assert.Equal("a < b", Child(order, "line").StringValue);
        }

        [Fact]
        public void MissingOrBrokenFile_AddsAnError()
        {
            PropertyBagVM missing = LoadFile("missing.xml", null);
            // A path that does not exist gives one message that starts with "File not found".
            Assert.StartsWith("File not found", missing.Status.StatusMessages.Single().Message);

            PropertyBagVM broken = LoadFile("broken.xml", "<a><b></a>");
            // An unbalanced document gives one error message, an inError task status and no tree.
            Assert.Equal(iStatusFinal.inError, broken.Status.StatusMessages.Single().Status);
            Assert.Equal(iTaskStatus.inError, broken.Status.StatusObject.Status);
            Assert.Null(broken.Root);
        }

        [Theory]
        [InlineData(".xml", true)]
        [InlineData(".XSD", true)]
        [InlineData(".csproj", true)]
        [InlineData(".dsv", true)]
        [InlineData(".ds", false)]
        [InlineData(".xmlx", false)]
        [InlineData(".json", false)]
        public void FileExtension_MatchesTheXmlPatterns(string extension, bool isXml)
        {
            MethodInfo method = typeof(PropertyBagVM).GetMethod("IsXmlFileExtension", BindingFlags.NonPublic | BindingFlags.Static);
            // The cases show that the match ignores case and needs the whole extension: .XSD and
            // .dsv pass, while .ds and .xmlx fail.
            Assert.Equal(isXml, method.Invoke(null, new object[] { extension }));
        }

        [Fact]
        public void Filters_GiveFilteredItems_AndFindItemExpandsTheirParents()
        {
            PropertyBagVM vm = JsonBag("{\"a\":{\"b\":{\"Code\":\"X1\",\"code2\":\"Y\"}},\"c\":\"x1\"}");
            // FilteredItems stays null until a filter is set.
            Assert.Null(vm.FilteredItems);

            vm.FilterName = "CODE";
            // The name filter ignores case and matches part of a name, so "CODE" finds both Code
            // and code2.
            Assert.Equal(new[] { "Code", "code2" }, vm.FilteredItems.Select(i => i.NodeName));
            vm.FilterValue = "x";
            // The two filters combine: the value "x" keeps Code (X1) and drops code2 (Y).
            Assert.Equal(new[] { "Code" }, vm.FilteredItems.Select(i => i.NodeName));
            vm.FilterName = "";
            // With the name filter cleared, the value filter alone finds X1 and x1 again, which
            // shows that it ignores case too.
            Assert.Equal(new[] { "Code", "c" }, vm.FilteredItems.Select(i => i.NodeName));

            // Passing true expands a and b, the ancestors of the found item, while the unrelated c
            // stays collapsed.
            PropertyBagItemVM found = vm.FindItem(vm.FilteredItems.First().Node, true);
            PropertyBagItemVM a = Child(vm.Root, "a");
            PropertyBagItemVM b = Child(a, "b");
            Assert.Same(Child(b, "Code"), found);
            Assert.True(a.IsExpanded && b.IsExpanded);
            Assert.False(Child(vm.Root, "c").IsExpanded);
        }

        [Fact]
        public void EditingALeaf_ShowsInXmlString()
        {
            PropertyBagVM vm = JsonBag(Json);
            PropertyBagItemVM name = Child(vm.Root, "name");
            var raised = new List<string>();
            name.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

            name.StringValue = "edited";
            // list has children, so this assignment must leave them in place, as the later assert
            // checks.
            Child(vm.Root, "list").StringValue = "ignored";

            Assert.Contains("XmlString", raised);
            Assert.Equal("<name>edited</name>", name.XmlString);
            // The edit shows both in the leaf's own XML and in the XML of the whole bag.
            Assert.Contains("<name>edited</name>", vm.XmlString);
            Assert.NotNull(Child(vm.Root, "list").Children);
        }

        [Fact]
        public void ExportToXml_ReadsBackEqual_AndASecondExportWritesTheEdit()
        {
            PropertyBagVM vm = LoadFile("order.xml", Xml);
            string path = Path.Combine(_dir, "export.xml");

            vm.ExportToXmlFilePath = path;
            // The first export must read back deep-equal to the source, namespaces and attribute
            // order included.
            Assert.True(XNode.DeepEquals(XElement.Parse(Xml), XDocument.Load(path).Root));

            Child(Child(Child(vm.Root, "order"), "x:line"), "x:qty").StringValue = "3";
            // Writing to the same path a second time writes the edited qty of 3 over the first
            // file.
            vm.ExportToXmlFilePath = path;
            Assert.Equal("3", XDocument.Load(path).Root.Element(XName.Get("line", "urn:x")).Attribute(XName.Get("qty", "urn:x")).Value);

            // The folder "missing" is never created, so the write fails and adds an error message.
            vm.ExportToXmlFilePath = Path.Combine(_dir, "missing", "export.xml");
            Assert.StartsWith("Error writing to file", vm.Status.StatusMessages.Single(m => m.Status == iStatusFinal.inError).Message);
        }

        [Fact]
        public void ExportToJson_WritesTheEditedBag_AndAddsASuccessMessage()
        {
            PropertyBagVM vm = JsonBag(Json);
            Child(vm.Root, "name").StringValue = "edited";
            string path = Path.Combine(_dir, "export.json");

            // This private field is set through reflection, so that the same ExportToXmlFilePath
            // setter writes JSON instead of XML.
            typeof(PropertyBagVM).GetField("_exportJson", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(vm, true);
            vm.ExportToXmlFilePath = path;

            // Only the value of name is "x" in Json, so this replace gives the expected edited
            // document.
            Assert.True(JToken.DeepEquals(JToken.Parse(Json.Replace("\"x\"", "\"edited\"")), JToken.Parse(File.ReadAllText(path))));
            Assert.Equal("Property bag saved to '" + path + "' ok", vm.Status.StatusMessages.Single().Message);
        }

        [Fact]
        public void ExportToXml_EncodesNamesThatXmlForbids()
        {
            PropertyBagVM vm = JsonBag("{\"first name\":\"Ann\",\"2nd\":[true]}");
            string path = Path.Combine(_dir, "names.xml");

            vm.ExportToXmlFilePath = path;

            XElement root = XDocument.Load(path).Root;
            // "Root container" has a space and "2nd" starts with a digit, so the export encodes
            // both names and the test decodes them to compare.
            Assert.Equal("Root container", XmlConvert.DecodeName(root.Name.LocalName));
            Assert.Equal(new[] { "first name", "2nd" }, root.Elements().Select(e => XmlConvert.DecodeName(e.Name.LocalName)));
            Assert.Equal("true", root.Elements().Last().Elements().Single().Value);
        }

        [Fact]
        public void JsonString_ParsedAgain_GivesTheSameTree()
        {
            PropertyBagVM vm = JsonBag(Json);
            var raised = new List<string>();
            vm.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

            Assert.True(JToken.DeepEquals(JToken.Parse(Json), JToken.Parse(vm.JsonString)));
            // Parsing JsonString again and writing it out gives the same text, so the round trip
            // is stable.
            Assert.Equal(vm.JsonString, JsonBag(vm.JsonString).JsonString);
            Assert.True(JToken.DeepEquals(JToken.Parse("{\"n\":5}"), JToken.Parse(Child(vm.Root, "n").JsonString)));
            // Replacing Container must raise both JsonString and SourceJsonString.
            vm.Container = JsonBag("[1]").Container;
            Assert.Contains("JsonString", raised);
            Assert.Contains("SourceJsonString", raised);
        }

        [Fact]
        public void ItemXmlString_KeepsAncestorNamespaces_UnlessTheyAreOmitted()
        {
            PropertyBagVM vm = LoadFile("order.xml", Xml);
            PropertyBagItemVM line = Child(Child(vm.Root, "order"), "x:line");

            // The item's XML carries the ancestor declaration xmlns:x, so the fragment still
            // parses by itself.
            Assert.Equal("<x:line x:qty=\"2\" xmlns:x=\"urn:x\">Pen</x:line>", line.XmlString);
            var raised = new List<string>();
            line.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);
            line.OmitXmlNamespaces = true;
            // Omitting namespaces drops both the prefixes and the declaration.
            Assert.Equal("<line qty=\"2\">Pen</line>", line.XmlString);
            Assert.Contains("XmlString", raised);
        }

        [Fact]
        public void ApplicationPath_IsTheProgramsFolder()
        {
            Assert.True(File.Exists(Path.Combine(dorsato.assemblyInfo.ApplicationVersionInfo.CurrentApplicationPath, "iPropertyBagExplorer.exe")));
        }

        [Fact]
        public void XsdView_ShowsTheElementsNameAttribute()
        {
            XElement schema = XElement.Parse("<xsd:schema xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><xsd:element name=\"Order\"/></xsd:schema>");
            var vm = new PropertyBagVM(PropertyBagContainer.ParseXml(schema));
            PropertyBagItemVM element = Child(Child(vm.Root, "xsd:schema"), "xsd:element");
            // The try/finally puts viewAll back even when the assert fails, so later tests see the
            // default mode.
            try
            {
                vm.ViewMode = BagViewMode.viewXsd;
                // In viewXsd mode the node shows its name attribute, "Order", in place of the
                // element name.
                Assert.Equal("Order", element.NodeName);
            }
            finally
            {
                vm.ViewMode = BagViewMode.viewAll;
            }
        }

        private class Person
        {
            public string Name { get; set; }
            public string City { get; set; }
        }

        [Fact]
        public void TextSearchFinder_KeepsItemsWhosePropertiesMatchTheScope_AndExcludePropertyTakesOneOut()
        {
            var ann = new Person { Name = "Ann", City = "Oslo" };
            var bob = new Person { Name = "Bob", City = "Antwerp" };
            var dan = new Person { Name = "Dan", City = "Rome" };
            var finder = new TextSearchFinder<Person>(TextSearchMatchScope.StartsWith, "an");

            // StartsWith "an" ignores case and checks every property: Ann matches on Name, Bob on
            // City "Antwerp", and Dan matches on neither.
            Assert.Equal(new[] { ann, bob }, finder.FindItems(new[] { ann, bob, dan }));
            finder.ExcludeProperty("City");
            // Once City is excluded, Bob no longer matches.
            Assert.Equal(new[] { ann }, finder.FindItems(new[] { ann, bob, dan }));
        }
    }
}
