using System;
using System.Xml.Serialization;
using System.IO;

namespace SYVOTIX.SSIS.Processor.Xml
{
    [Serializable]
    class XmlHelper
    {
        /// <summary>
        /// Serializes an object of the specified type to its XML representation.
        /// </summary>
        /// <param name="it">Object to serialize.</param>
        /// <returns>XML representation of the object.</returns>
        public static string Serialize(object it)
        {
            // Uses the runtime type, so a derived object serializes as itself and deserializing
            // needs that same type. A null argument throws here.
            XmlSerializer serializer = new XmlSerializer(it.GetType());
            StringWriter textWriter = new StringWriter();
            serializer.Serialize(textWriter, it);
            // StringWriter reports UTF-16, so the XML declaration says utf-16.
            return textWriter.GetStringBuilder().ToString();
        }

        /// <exception cref="System.Exception">
        /// If an error occurred during the deserialization.</exception>
        /// <exception cref="System.ArgumentException">
        /// If an argument is null.</exception>
        public static object Deserialize(string xml, Type type)
        {
            // The root element in xml must match this type.
            XmlSerializer serializer = new XmlSerializer(type);
            StringReader reader = new StringReader(xml);
            return serializer.Deserialize(reader);
        }
    }
}
