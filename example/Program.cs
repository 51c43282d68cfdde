/*
 * Reads the XML file named by the first argument, turns the root element's child entries into a
 * hash of typed values through XmlUtils, and prints each key, value and runtime type name.
 */
using System;
using System.Collections;
using System.Xml;
using Tools.Utilities;

namespace Tools.Utilities.Example
{
    /// <summary>
    /// Loads a settings file and prints its typed entries.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(args[0]);
            Hashtable hash = new Hashtable();

            // A second argument is passed on as the name of a flag attribute that entries must
            // carry.
            if (args.Length > 1)
            {
                XmlUtils.XMLElementToDataTypeHash(hash, doc.DocumentElement, args[1]);
            }
            else
            {
                XmlUtils.XMLElementToDataTypeHash(hash, doc.DocumentElement);
            }

            foreach (DictionaryEntry entry in hash)
            {
                Console.WriteLine("{0} = {1} ({2})", entry.Key, entry.Value, entry.Value.GetType().Name);
            }
        }
    }
}
