/*
 * xUnit tests that fix the expected behaviour of XmlUtils. They cover converting child elements
 * into typed Hashtable entries, with an optional flag filter and an attribute-only variant. They
 * also cover reflecting over the public fields of the sample classes into a NameValueCollection or
 * a Hashtable, where "Specified" companion fields and nested objects are involved. Each test
 * builds its own XML through Load and its own containers, so no state is shared between tests.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Xml;
using Tools.Utilities;
using Xunit;

namespace Tools.Utilities.Tests
{
    /// <summary>
    /// A sample class shaped like one generated from an XML schema.
    /// </summary>
    public class Setting
    {
        /// <summary>
        /// Together with Level and Count, this shows that the hash keeps sbyte, short and int
        /// values as their own types.
        /// </summary>
        public sbyte Small;
        public short Level;
        public int Count;
        public bool Enabled;
        public double Ratio;
        /// <summary>
        /// This is the bool companion of Ratio: while it is false, Ratio is left out of both the
        /// collection and the hash, and the flag field itself never appears as a key.
        /// </summary>
        public bool RatioSpecified;
        /// <summary>
        /// A null value here is written to the collection as an empty string.
        /// </summary>
        public string Name;
    }

    /// <summary>
    /// A sample class holding a nested object.
    /// </summary>
    public class Holder
    {
        public string Title;
        /// <summary>
        /// When sub-trees are walked, this object's fields are written under the parent's prefix,
        /// and Child gets no key of its own.
        /// </summary>
        public Setting Child;
        /// <summary>
        /// It is left null in most tests, which gives no error; once set, its non-bool flag makes
        /// the nested walk report "905".
        /// </summary>
        public BadFlag Broken;
    }

    /// <summary>
    /// A sample class whose "Specified" flag is not a bool.
    /// </summary>
    public class BadFlag
    {
        public int Size;
        /// <summary>
        /// A "Specified" field that is not a bool makes both field walks return the error string
        /// "905".
        /// </summary>
        public string SizeSpecified;
    }

    public class XmlUtilsTests
    {
        /// <summary>
        /// The root element returned here is the list the utilities read, and its ChildNodes
        /// include comment nodes.
        /// </summary>
        private static XmlElement Load(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.DocumentElement;
        }

        [Fact]
        public void DataTypeHashConvertsEachTypeSkipsCommentsAndKeepsLast()
        {
            // There are ten child nodes: one comment and nine elements, with "i" appearing twice,
            // so eight keys are expected. The later "i" (43) wins, "3" as a double becomes 3.0,
            // and both the unknown dataType and the missing dataType stay as strings.
            XmlElement list = Load(
                "<s><e name='s' dataType='string'>text</e><!-- note -->" +
                "<e name='b' dataType='boolean'>true</e><e name='i' dataType='integer'>42</e>" +
                "<e name='p' dataType='intPtr'>7</e><e name='d' dataType='double'>3</e>" +
                "<e name='t' dataType='datetime'>2024-05-06T07:08:09</e>" +
                "<e name='u' dataType='other'>raw</e><e name='n'>plain</e>" +
                "<e name='i' dataType='integer'>43</e></s>");
            Hashtable hash = new Hashtable();

            XmlUtils.XMLElementToDataTypeHash(hash, list);

            Assert.Equal(8, hash.Count);
            Assert.Equal("text", hash["s"]);
            Assert.Equal(true, hash["b"]);
            Assert.Equal(43, hash["i"]);
            Assert.Equal((IntPtr) 7, hash["p"]);
            Assert.Equal(3.0, hash["d"]);
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), hash["t"]);
            Assert.Equal("raw", hash["u"]);
            Assert.Equal("plain", hash["n"]);
        }

        [Fact]
        public void DataTypeHashLeavesHashAloneForNullList()
        {
            Hashtable hash = new Hashtable();
            // This entry is already present, so the test can show that a null list adds and
            // removes nothing.
            hash["a"] = 1;

            XmlUtils.XMLElementToDataTypeHash(hash, (XmlNode) null);

            Assert.Single(hash);
            Assert.Equal(1, hash["a"]);
        }

        [Fact]
        public void FlaggedDataTypeHashTakesOnlyExactTrue()
        {
            // Only the exact value "true" passes, so "True" and an absent attribute are both
            // skipped. That leaves "a" and the existing "b".
            XmlElement list = Load(
                "<s><e name='a' dataType='integer' on='true'>1</e>" +
                "<e name='b' dataType='integer' on='True'>2</e>" +
                "<e name='c' dataType='integer'>3</e></s>");
            Hashtable hash = new Hashtable();
            hash["b"] = "earlier";

            XmlUtils.XMLElementToDataTypeHash(hash, list, "on");

            Assert.Equal(2, hash.Count);
            Assert.Equal(1, hash["a"]);
            Assert.Equal("earlier", hash["b"]);
        }

        [Fact]
        public void ProcessElementValueGivesTypedValueOrNull()
        {
            XmlElement list = Load(
                "<s><e dataType='integer' on='true'>5</e><!-- c --><e dataType='integer'>6</e></s>");

            // Index 1 is the comment node, so it gives null even with no flag; index 2 lacks the
            // "on" attribute.
            Assert.Equal(5, XmlUtils.ProcessXMLElementValue(list.ChildNodes[0], "on"));
            Assert.Null(XmlUtils.ProcessXMLElementValue(list.ChildNodes[1], string.Empty));
            Assert.Null(XmlUtils.ProcessXMLElementValue(list.ChildNodes[2], "on"));
        }

        [Fact]
        public void ProcessElementValueRulesForBooleanAndInteger()
        {
            XmlElement list = Load("<s><e dataType='boolean'>yes</e></s>");

            // A boolean value that cannot be read gives false instead of throwing, while an
            // unreadable integer such as "4x" raises FormatException.
            Assert.Equal(false, XmlUtils.ProcessXMLElementValue(list.ChildNodes[0], string.Empty));
            Assert.Throws<FormatException>(() =>
                XmlUtils.XMLElementToDataTypeHash(new Hashtable(), Load("<s><e name='x' dataType='integer'>4x</e></s>")));
        }

        [Fact]
        public void TagAttrHashMapsAttributeAndKeepsEarlierValueWhenEmpty()
        {
            // The empty key on "b" leaves the earlier value in place, and the second "a"
            // overwrites the first.
            XmlElement list = Load(
                "<s><e name='a' key='one'/><e name='b' key=''/><e name='a' key='two'/></s>");
            Hashtable hash = new Hashtable();
            hash["b"] = "earlier";

            XmlUtils.XMLTagAttrToDataTypeHash(hash, list, "key");

            Assert.Equal(2, hash.Count);
            Assert.Equal("two", hash["a"]);
            Assert.Equal("earlier", hash["b"]);
        }

        [Fact]
        public void CollectionWritesFieldsWithBooleansAsDigitsAndWalksNested()
        {
            Holder holder = new Holder();
            holder.Title = "top";
            holder.Child = new Setting();
            holder.Child.Count = 9;
            holder.Child.Enabled = true;
            holder.Child.Ratio = 2;
            holder.Child.RatioSpecified = true;
            NameValueCollection nameValue = new NameValueCollection();
            string error;

            // Every key gets the "p." prefix. The bool becomes "1", the double 2 becomes "2", and
            // the null Name becomes "". The null Broken is skipped without an error.
            XmlUtils.XMLElementsToCollection(holder, typeof(Holder).GetFields(), nameValue, "p.", true, out error);

            Assert.Null(error);
            Assert.Equal("top", nameValue["p.Title"]);
            Assert.Equal("9", nameValue["p.Count"]);
            Assert.Equal("1", nameValue["p.Enabled"]);
            Assert.Equal("2", nameValue["p.Ratio"]);
            Assert.Equal("", nameValue["p.Name"]);
            Assert.Null(nameValue["p.RatioSpecified"]);
            Assert.Null(nameValue["p.Child"]);
        }

        [Fact]
        public void CollectionWithoutSubTreeWritesNoNestedField()
        {
            Holder holder = new Holder();
            holder.Child = new Setting();
            NameValueCollection nameValue = new NameValueCollection();
            string error;

            // With sub-trees off, both Child and the null Broken are left out, so only the null
            // Title gives a key.
            XmlUtils.XMLElementsToCollection(holder, typeof(Holder).GetFields(), nameValue, "", false, out error);

            Assert.Null(error);
            Assert.Equal(new[] { "Title" }, nameValue.AllKeys);
        }

        [Fact]
        public void FalseSpecifiedLeavesFieldOutOfCollectionAndHash()
        {
            Setting setting = new Setting();
            setting.Name = "n";
            setting.Ratio = 2;
            NameValueCollection nameValue = new NameValueCollection();
            string error;

            // Ratio is set to 2 but RatioSpecified stays false, which is what keeps Ratio out of
            // both results.
            XmlUtils.XMLElementsToCollection(setting, typeof(Setting).GetFields(), nameValue, "", true, out error);
            Assert.Null(error);
            Hashtable hash = XmlUtils.XMLElementsToHash(setting, out error);

            Assert.Null(error);
            Assert.Null(nameValue["Ratio"]);
            Assert.Null(nameValue["RatioSpecified"]);
            Assert.False(hash.Contains("Ratio"));
            Assert.False(hash.Contains("RatioSpecified"));
        }

        [Fact]
        public void NonBoolSpecifiedGivesErrorDirectlyAndWhenNested()
        {
            string error;
            // The same error is expected from the hash walk, the direct collection walk, and the
            // nested walk through Holder.Broken.
            XmlUtils.XMLElementsToHash(new BadFlag(), out error);
            Assert.Equal("905", error);

            XmlUtils.XMLElementsToCollection(new BadFlag(), typeof(BadFlag).GetFields(), new NameValueCollection(), "", true, out error);
            Assert.Equal("905", error);

            Holder holder = new Holder();
            holder.Broken = new BadFlag();
            XmlUtils.XMLElementsToCollection(holder, typeof(Holder).GetFields(), new NameValueCollection(), "", true, out error);
            Assert.Equal("905", error);
        }

        [Fact]
        public void HashKeepsSmallIntegersNumericAndTheRestAsText()
        {
            Setting setting = new Setting();
            setting.Small = -3;
            setting.Level = 300;
            setting.Count = 70000;
            setting.Enabled = true;
            setting.Name = "n";
            string error;

            // Unlike the collection, which writes "1", the hash stores the bool as the text
            // "True".
            Hashtable hash = XmlUtils.XMLElementsToHash(setting, out error);

            Assert.Null(error);
            Assert.Equal((sbyte) -3, hash["Small"]);
            Assert.Equal((short) 300, hash["Level"]);
            Assert.Equal(70000, hash["Count"]);
            Assert.Equal("True", hash["Enabled"]);
            Assert.Equal("n", hash["Name"]);
        }

        [Fact]
        public void HashStoresNullFieldAsEmptyTextAndGoesOn()
        {
            Holder holder = new Holder();
            holder.Child = new Setting();
            string error;

            // The hash does not walk nested objects. Null fields become "" and the non-null Child
            // is stored as its ToString() text, which gives three keys.
            Hashtable hash = XmlUtils.XMLElementsToHash(holder, out error);

            Assert.Null(error);
            Assert.Equal(3, hash.Count);
            Assert.Equal("", hash["Title"]);
            Assert.Equal(holder.Child.ToString(), hash["Child"]);
            Assert.Equal("", hash["Broken"]);
        }
    }
}
