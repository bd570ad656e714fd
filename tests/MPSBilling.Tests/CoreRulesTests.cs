/*
 * Checks the small building blocks the collector relies on. These are DocumentHelper's text
 * trimming and lookups, the dotted error-code format, how exception messages split into code and
 * verbage, and how a Pile iterates and rewinds.
 */
using System;
using System.Xml;
using MPSBilling;
using MPSBilling.Core;
using Xunit;

namespace MPSBilling.Tests
{
    /// <summary>
    /// The rules the collection jobs rest on: document building and lookups, error codes, the
    /// code/verbage split of the exceptions, and Pile iteration.
    /// </summary>
    public class CoreRulesTests
    {
        private readonly DocumentHelper _helper = new DocumentHelper();

        [Fact]
        public void DocumentHelperTrimsTextAndFindsElements()
        {
            XmlDocument doc = _helper.LoadNonValidated(
                "<a x='1'><c><b>in c</b></c><d><b>in d</b></d></a>");
            // Text is stored trimmed, and a null text still adds the element, just empty.
            XmlElement added = _helper.AddTextNode(doc.DocumentElement, "e", "  padded  ", doc);
            Assert.Equal("padded", added.InnerText);
            Assert.Equal("", _helper.AddTextNode(doc.DocumentElement, "f", null, doc).InnerText);
            Assert.Equal("in c", _helper.GetFirstElementsByTagName("b", doc).InnerText);
            // The third argument restricts the match to a b under an element named d; "D" matching
            // shows the name is compared regardless of case. A name with no such parent, like "e",
            // gives null.
            Assert.Equal("in d", _helper.GetFirstElementsByTagName("b", doc, "D").InnerText);
            Assert.Null(_helper.GetFirstElementsByTagName("b", doc, "e"));
            Assert.Equal("in d", _helper.GetFirstElementsByXPath("//*[local-name()='d']/b", doc).InnerText);
            // An XPath that selects an attribute gives null rather than the attribute, and a
            // malformed XPath such as "//[" also gives null instead of throwing.
            Assert.Null(_helper.GetFirstElementsByXPath("/a/@x", doc));
            Assert.Null(_helper.GetFirstElementsByXPath("//[", doc));
            Assert.Throws<XmlException>(() => _helper.LoadNonValidated("<a>"));
        }

        [Fact]
        public void ErrorCodesJoinSeverityMajorMinorLocal()
        {
            // The four parts are joined with dots in the order severity, major, minor, local, so
            // fatal and app appear as 4 and 2.
            Assert.Equal("4.2.3.7", ErrorDefs.BuildErrorStr(ErrorDefs.KSeverityFatal, ErrorDefs.KMajorErrorApp, "3", "7"));
            // Empty parts are kept as empty fields and are not dropped.
            Assert.Equal("3..1.", ErrorDefs.BuildErrorStr("3", "", "1", ""));
        }

        [Fact]
        public void ExceptionsSplitCodeAndVerbageAtFirstSpace()
        {
            // The code is the text before the first space and the verbage is everything after it,
            // inner spaces included.
            var general = new DeviceQueryGeneralException("3.2.2.7 Device busy now");
            Assert.Equal("3.2.2.7", general.Code);
            Assert.Equal("Device busy now", general.Verbage);
            var unsupported = new DeviceQueryUnsupportedOidException("E1 x");
            Assert.Equal("E1", unsupported.Code);
            Assert.Equal("x", unsupported.Verbage);
            // A message with no space leaves both properties null. A trailing space, as in "E2 ",
            // gives an empty verbage.
            var usage = new UsageCollectionException("nospace");
            Assert.Null(usage.Code);
            Assert.Null(usage.Verbage);
            Assert.Equal("", new NoDataAddedException("E2 ").Verbage);
            Assert.Equal("U7", new UnsupportedDeviceException("U7 Model not supported").Code);
        }

        [Fact]
        public void PileIteratesInOrderAndRestarts()
        {
            var empty = new Pile();
            Assert.False(empty.hasMoreElements());
            // On an empty pile, nextElement throws instead of returning null.
            Assert.Throws<ArgumentOutOfRangeException>(() => empty.nextElement());

            var pile = new Pile();
            var first = new TrackedInfo { Value = "1" };
            var second = new TrackedInfo { Value = "2" };
            pile.addElement(first);
            pile.addElement(second);
            Assert.True(pile.hasMoreElements());
            Assert.Same(first, pile.nextElement());
            Assert.True(pile.hasMoreElements());
            Assert.Same(second, pile.nextElement());
            Assert.False(pile.hasMoreElements());
            // resetIterator rewinds the pile to its first element without removing anything.
            pile.resetIterator();
            Assert.True(pile.hasMoreElements());
            Assert.Same(first, pile.nextElement());
        }
    }
}
