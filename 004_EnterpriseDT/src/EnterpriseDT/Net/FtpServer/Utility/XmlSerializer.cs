/*
 * Converts objects to and from XML held in byte arrays, using the framework's XmlSerializer over
 * in-memory streams.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace EnterpriseDT.Net.FtpServer.Utility
{
	public class XmlSerializer
	{		
		public static byte[] SerializeObject(object obj) 
		{
			byte[] serializedObject;

			using(MemoryStream serializedObjectStream = new MemoryStream()) 
            {
                // The serializer is built from the object's runtime type, so a derived instance is
                // written with its own members and must be read back with that same type.
                System.Xml.Serialization.XmlSerializer objectSerializer = new System.Xml.Serialization.XmlSerializer(obj.GetType());
                objectSerializer.Serialize(serializedObjectStream, obj);
				serializedObject = serializedObjectStream.ToArray();
			}

			return serializedObject;
		}

		public static object DeserializeObject(Type objectType, byte[] objectData)
		{
			object deserializedObject;
			using(MemoryStream serializedObjectStream = new MemoryStream(objectData))
			{
                System.Xml.Serialization.XmlSerializer objectSerializer = new System.Xml.Serialization.XmlSerializer(objectType);
                XmlReaderSettings readerSettings = new XmlReaderSettings();
                // Documents containing a DTD are rejected, and with no resolver set, no external
                // resources are fetched while reading.
                readerSettings.DtdProcessing = DtdProcessing.Prohibit;
                readerSettings.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(serializedObjectStream, readerSettings))
                {
                    deserializedObject = objectSerializer.Deserialize(reader);
                }
			}

			return deserializedObject;
		}
	}
}
