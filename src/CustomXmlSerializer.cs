/*
 * Writes any object to an XML file with XmlSerializer and reads one back as the type given to the
 * constructor. Writing is static and uses the object's runtime type, while reading needs an
 * instance.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace TordeLio.CommonMiddleware.CommonUtility.Net
{
    public class CustomXmlSerializer
    {
        private Type objectType;

        public CustomXmlSerializer(Type type)
        {
            objectType = type;
        }

        public static void Serialize(object obj, string filePath)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(obj.GetType());
			using(TextWriter textWriter  = new StreamWriter(filePath))
            {
                xmlSerializer.Serialize(textWriter, obj);
            }
        }

        public object Deserialize(string filePath)
        {
            // A missing file is not an error: the caller gets a fresh default instance, so the
            // type needs a public parameterless constructor.
            object obj = Activator.CreateInstance(objectType);
            if (File.Exists(filePath))
            {
                using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(objectType);
                    obj = xmlSerializer.Deserialize(fileStream);
                }
            }
            return obj;
        }
    }
}
