/*
 * Serializes an object of T into an XML string using an XmlSerializer built for T, writing to a
 * StringWriter that is disposed after the text is taken.
 */
using System.IO;
using System.Xml.Serialization;

namespace EZCommon
{
    /// <summary>Writes an object of type T as XML.</summary>
    public class EzSerializer<T>
    {
        public string Serialize(T oObj)
        {
            XmlSerializer xs = new XmlSerializer(typeof(T));
            using (StringWriter sw = new StringWriter())
            {
                xs.Serialize(sw, oObj);
                return sw.ToString();
            }
        }
    }
}
