/*
 * Reads one attribute from the children of an XML file's root element and returns a fixed error
 * text when a node or attribute is missing.
 */
using System;
using System.Xml;

namespace ControlCenter30
{
    public class XmlRW
    {
        public static string ReadAppDescription(string filename, string strKey)
        {
            //ReadAppDescription
            string strValue = "";
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                XmlNodeList elemList = doc.SelectNodes("root");
                // Each child overwrites strValue, so the last child's value wins and no children
                // gives an empty string; a missing root or attribute throws
                // NullReferenceException, but load errors are not caught.
                foreach (XmlNode node in elemList.Item(0).ChildNodes)
                {
                    strValue = node.Attributes[strKey].Value;
                }
            }
            catch (NullReferenceException)
            {
                return "Read Error.";
            }
            //return this value
            return strValue;
        }
    }

}
