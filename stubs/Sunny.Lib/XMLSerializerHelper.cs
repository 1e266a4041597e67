// Stands in for Sunny.Lib, the maker's utility library, which cannot be had.
namespace Sunny.Lib
{
    using System.IO;
    using System.Xml.Serialization;

    public static class XMLSerializerHelper
    {
        /// <summary>
        /// Reads the file with XmlSerializer; a missing or malformed file throws.
        /// </summary>
        public static T DeserializeFromFile<T>(string path)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (FileStream stream = File.OpenRead(path))
            {
                return (T)serializer.Deserialize(stream);
            }
        }
    }
}
