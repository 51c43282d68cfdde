using System;
using System.Collections;
using System.Reflection;
using System.Collections.Specialized;
using System.Xml;
using System.Windows.Forms;

namespace Tools.Utilities
{
    /// <summary>
    /// Summary description for XmlUtils.
    /// </summary>
    public class XmlUtils
    {
        #region Public Methods

        /// <summary>
        /// This function parse element of a node in list to a hash table.
        /// </summary>
        /// <param name="hash">hash table that element is to be parse to.</param>
        /// <param name="dataTypeList">list of element(s) to be parse and add to hash.</param>
        public static void XMLElementToDataTypeHash(Hashtable hash, XmlNode dataTypeList)
        {
            XMLElementToDataTypeHash(hash, dataTypeList, string.Empty);
        }


        /// <summary>
        /// This function parse element of a node in list to a hash table.
        /// </summary>
        /// <param name="hash">hash table that element is to be parse to.</param>
        /// <param name="dataTypeList">list of element(s) to be parse and add to hash.</param>
        /// <param name="booleanAttrName">the attribute name to represent a flag to determine which elements in the list will be parsed and added to hash.</param>
        public static void XMLElementToDataTypeHash(Hashtable hash, XmlNode dataTypeList, string booleanAttrName)
        {
            // A null list leaves the hash untouched. Each child must carry a "name" attribute, or
            // the lookup below throws.
            if (dataTypeList != (XmlNode) null)
            {
                for (int a = 0; a < dataTypeList.ChildNodes.Count; a++)
                {
                    // Get datatype xml element
                    XmlNode dataTypeNode = dataTypeList.ChildNodes.Item(a);

                    // Convert the XML to an object
                    object r = XmlUtils.ProcessXMLElementValue(dataTypeNode, booleanAttrName);

                    // Null marks a skipped or non-element child, such as a comment or text node.
                    // Those children leave any existing entry for the same name as it is.
                    if (r != (object) null)
                    {
                        // Add the object to the hashtable
                        if (!hash.Contains(dataTypeNode.Attributes["name"].InnerText))
                        {
                            hash.Add(dataTypeNode.Attributes["name"].InnerText, r);
                        }
                        else
                        {
                            // Later elements with the same name overwrite earlier ones, so the
                            // last one in document order wins.
                            hash[dataTypeNode.Attributes["name"].InnerText] = r;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// This function parse element with type to an object of element with attribute "dataType" as the basic element type.
        /// </summary>
        /// <param name="dataTypeNode">xml node to be parse.</param>
        /// <param name="booleanAttrName">the attribute name to represent a flag to determine which elements in the list will be parsed and added to hash.</param>
        /// <returns>the element with value in basic object type. output object type depends on the "dataType" attribute.</returns>
        public static object ProcessXMLElementValue(XmlNode dataTypeNode, string booleanAttrName)
        {
            object r = (object) null;

            // The type check admits only element nodes. Comments, text and whitespace nodes yield
            // null.
            if ((dataTypeNode != (XmlNode) null) &&
                (dataTypeNode.GetType().ToString().Equals("System.Xml.XmlElement")))
            {
                string dataType = string.Empty;
                string valid = string.Empty;

                // Get the dataType attribute
                XmlElement dataTypeElem = (XmlElement) dataTypeNode;
                if (dataTypeElem != (XmlElement) null)
                {
                    dataType = dataTypeElem.GetAttribute("dataType");

                    // With an empty flag attribute name, every element is converted. Otherwise the
                    // attribute must be exactly "true" (case-sensitive), so "True" or a missing
                    // attribute excludes the element.
                    if (booleanAttrName != string.Empty)
                    {
                        valid = dataTypeElem.GetAttribute(booleanAttrName);
                    }
                }

                if ((booleanAttrName == string.Empty) ||
                    (valid.Equals("true")))
                {
                    if (dataType.Equals("string"))
                    {
                        r = dataTypeNode.InnerText;
                    }
                    else if (dataType.Equals("boolean"))
                    {
                        // Any text other than exactly "true" or "false" becomes false instead of
                        // throwing.
                        if (dataTypeNode.InnerText.Equals("true") ||
                            dataTypeNode.InnerText.Equals("false"))
                        {
                            r = System.Convert.ToBoolean(dataTypeNode.InnerText);
                        }
                        else
                        {
                            r = false;
                        }
                    }
                    else if (dataType.Equals("integer"))
                    {
                        // Malformed or out-of-range text throws from Convert. No catch exists
                        // here, so the exception reaches the caller of the hash methods.
                        r = System.Convert.ToInt32(dataTypeNode.InnerText);
                    }
                    else if (dataType.Equals("intPtr"))
                    {
                        // The value is parsed as a 32-bit integer first, so only values within
                        // Int32 range can be represented.
                        r = (IntPtr) System.Convert.ToInt32(dataTypeNode.InnerText);
                    }
                    else if (dataType.Equals("double"))
                    {
                        // Convert uses the current culture, so "1.5" and "1,5" parse differently
                        // depending on the machine's settings.
                        r = System.Convert.ToDouble(dataTypeNode.InnerText);
                    }
                    else if (dataType.Equals("datetime"))
                    {
                        r = System.Convert.ToDateTime(dataTypeNode.InnerText);
                    }
                    else
                    {
                        // A missing or unknown dataType falls back to the raw text, the same as
                        // "string".
                        r = dataTypeNode.InnerText;
                    }
                }
            }

            return r;
        }


        /// <summary>
        /// This function parse element of a node in list based on attribute "name" to determine
        /// the hash key and attribute value as the hash value.
        /// </summary>
        /// <param name="hash">hash table that element is to be parse to.</param>
        /// <param name="dataTypeList">list of element(s) to be parse and add to hash.</param>
        /// <param name="tagAttrName">the attribute name to be parse and added to hash.</param>
        public static void XMLTagAttrToDataTypeHash(Hashtable hash, XmlNode dataTypeList, string tagAttrName)
        {
            if (dataTypeList != (XmlNode) null)
            {

                for (int a = 0; a < dataTypeList.ChildNodes.Count; a++)
                {

                    // Get datatype xml element
                    XmlNode dataTypeNode = dataTypeList.ChildNodes.Item(a);

                    if (dataTypeNode.GetType().ToString().Equals("System.Xml.XmlElement"))
                    {
                        string attrValue = string.Empty;

                        // Get the tag attribute
                        XmlElement dataTypeElem = (XmlElement) dataTypeNode;
                        if (dataTypeElem != (XmlElement) null && tagAttrName != string.Empty)
                        {
                            attrValue = dataTypeElem.GetAttribute(tagAttrName);
                        }

                        // An empty or absent attribute leaves the hash unchanged, so an attribute
                        // set to "" can never clear an earlier value.
                        if (attrValue != string.Empty)
                        {
                            // Elements that have the tag attribute must also carry "name", or this
                            // lookup throws.
                            if (!hash.Contains(dataTypeNode.Attributes["name"].InnerText))
                            {
                                hash.Add(dataTypeNode.Attributes["name"].InnerText, attrValue);
                            }
                            else
                            {
                                hash[dataTypeNode.Attributes["name"].InnerText] = attrValue;
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// This function parse all elements in a xml element to a name value collection.
        /// </summary>
        /// <param name="xmlElements">xml element to be parse.</param>
        /// <param name="fields">element fields to be parse.</param>
        /// <param name="nameValue">output result of a xml element to name value collection.</param>
        /// <param name="prefix">a prefix will be added to each element's name.</param>
        /// <param name="processSubTree">flag to indicate whether to parse and add elements in a sub tree as well.</param>
        /// <param name="error">error number that has been parse during process.</param>
        public static void XMLElementsToCollection(
            object xmlElements,
            FieldInfo[] fields,
            NameValueCollection nameValue,
            string prefix,
            bool processSubTree,
            out string error)
        {
            // Values added before an exception stay in nameValue, so a "905" result can leave the
            // collection partly filled.
            try
            {
                if (xmlElements != (object) null)
                {
                    foreach (FieldInfo fi in fields)
                    {
                        bool valid = true;

                        // A public bool field named after this one plus "Specified" decides
                        // whether the field is written. Fields that end in "Specified" are flags
                        // themselves and are always skipped, so flags never appear in the output.
                        FieldInfo fiSpecified = xmlElements.GetType().GetField(fi.Name + "Specified");

                        if (fiSpecified != (FieldInfo) null)
                        {
                            // The cast assumes the flag field is a bool. Any other type throws,
                            // and the catch reports error "905".
                            valid = (bool) (fiSpecified.GetValue(xmlElements));
                        }
                        else if (fi.Name.EndsWith("Specified"))
                        {
                            valid = false;
                        }

                        if (valid)
                        {
                            // Reference types other than string are treated as nested objects.
                            // They are either recursed into or dropped entirely and never written
                            // as a single value.
                            if (!fi.FieldType.IsValueType && !fi.FieldType.Name.Equals("String"))
                            {
                                if (processSubTree)
                                {
                                    // A null nested field reaches the recursive call as null and
                                    // adds nothing.
                                    object subElementValue = xmlElements.GetType().InvokeMember(
                                        fi.Name,
                                        System.Reflection.BindingFlags.GetField,
                                        null,
                                        xmlElements,
                                        null);

                                    // A failure inside the nested object ends processing here with
                                    // its "905". The sub-tree keeps the same prefix, so nested
                                    // field names share one flat key space with the parent.
                                    XmlUtils.XMLElementsToCollection(
                                        subElementValue,
                                        fi.FieldType.GetFields(),
                                        nameValue,
                                        prefix,
                                        processSubTree,
                                        out error);

                                    if (error != (string) null)
                                    {
                                        return;
                                    }
                                }
                            }
                            else if (fi.FieldType.Name.Equals("Boolean"))
                            {
                                // Booleans are written as "1" or "0" instead of "True" or "False".
                                if (fi.GetValue(xmlElements).ToString().Equals("True"))
                                {
                                    nameValue.Add(prefix + fi.Name, "1");
                                }
                                else
                                {
                                    nameValue.Add(prefix + fi.Name, "0");
                                }
                            }
                            else
                            {
                                object objFieldValue = fi.GetValue(xmlElements);
                                string strFieldValue = string.Empty;

                                if (objFieldValue != (object) null)
                                {
                                    strFieldValue = objFieldValue.ToString();
                                }

                                // A null value is written as an empty string rather than skipped.
                                // NameValueCollection.Add appends, so a repeated name yields a
                                // comma-joined value.
                                nameValue.Add(prefix + fi.Name, strFieldValue);
                            }
                        }
                    }
                }
                error = null;
            }
            catch
            {
                error = "905";
            }
        }


        /// <summary>
        /// This function parse all elements in a xml element to a hash table.
        /// </summary>
        /// <param name="xmlElements">xml element to be parse.</param>
        /// <param name="error">error number that has been parse during process.</param>
        public static Hashtable XMLElementsToHash(object xmlElements, out string error)
        {
            Hashtable hashTable = new Hashtable();

            try
            {
                if (xmlElements != (object) null)
                {
                    FieldInfo[] fields = xmlElements.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public);

                    foreach (FieldInfo fi in fields)
                    {
                        // Check if is specified
                        bool valid = true;

                        // This applies the same "Specified" rule as the collection method: a true
                        // flag includes the field, and flag fields themselves are excluded.
                        FieldInfo fiSpecified = xmlElements.GetType().GetField(fi.Name + "Specified");

                        if (fiSpecified != (FieldInfo) null)
                        {
                            valid = (bool) (fiSpecified.GetValue(xmlElements));
                        }
                        else if (fi.Name.EndsWith("Specified"))
                        {
                            valid = false;
                        }

                        if (valid)
                        {
                            // Only SByte, Int16 and Int32 keep a numeric type. Every other field,
                            // including bool, enum and double, is stored as its ToString text.
                            if (fi.FieldType.ToString().Equals("System.SByte"))
                            {
                                // Round-tripping through text means a value outside the target
                                // range, or a non-numeric string, throws and ends processing with
                                // "905".
                                hashTable.Add(fi.Name, System.SByte.Parse(fi.GetValue(xmlElements).ToString()));
                            }
                            else if (fi.FieldType.ToString().Equals("System.Int16"))
                            {
                                hashTable.Add(fi.Name, System.Int16.Parse(fi.GetValue(xmlElements).ToString()));
                            }
                            else if (fi.FieldType.ToString().Equals("System.Int32"))
                            {
                                hashTable.Add(fi.Name, System.Int32.Parse(fi.GetValue(xmlElements).ToString()));
                            }
                            else
                            {
                                object objFieldValue = fi.GetValue(xmlElements);
                                string txt = string.Empty;

                                // As in the collection method, a null value is stored as an
                                // empty string rather than skipped.
                                if (objFieldValue != (object) null)
                                {
                                    txt = objFieldValue.ToString();
                                }

                                hashTable.Add(fi.Name, txt);
                            }
                        }
                    }
                }
                error = null;
            }
            catch
            {
                error = "905";
            }
            // The table is returned even on failure, so callers must check error before trusting
            // its contents.
            return hashTable;
        }

        #endregion
    }


}
