/*
 * Turns a value of type T into an XML string and back with XmlSerializer; reading null or empty
 * text gives default(T) instead of a parse error.
 */
using System.IO;
using System.Xml.Serialization;

namespace WelbeVel.Serialize
{
    public static class SerializeToString
    {
        public static string XmlSerializeToString<T>(T value)
        {
            StringWriter writer = new StringWriter();
            new XmlSerializer(typeof(T)).Serialize(writer, value);
            // The XML text is only available once Serialize has finished writing to the
            // StringWriter.
            return writer.ToString();
        }

        /// <summary>
        /// Null for an empty string: nothing was saved.
        /// </summary>
        public static T XmlDeserializeFromString<T>(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return default(T);
            return (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(xml));
        }
    }
}
