/*
 * Writes a response payload straight to the caller's stream in the chosen format, with no fixed
 * header, leaving the stream open and positioned after the written data.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;
namespace EvviTor
{
	/// <summary>
	/// Utility for serializing response data.
	/// </summary>
	public class ResponseXmlSerializer
	{
		/// <summary>
		/// Serialize the response payload to the given stream
		/// </summary>
		public static void Serialize(object obj, Stream stream, SerializationTypes serializationType)
		{
			// An unrecognised type writes nothing; the Xml case uses obj's runtime type, so obj
			// must not be null there.
			switch (serializationType) {
			case SerializationTypes.BinaryFormatter:
				CustomBinaryFormatter.Serialize (stream, obj);
				break;
			case SerializationTypes.DataContractSerializer:
				CustomDataContractSerializer.Serialize (stream, obj);
				break;
			case SerializationTypes.Xml:
				XmlSerializer serializer = new XmlSerializer(obj.GetType ());
				// Actual serialisation happens here
				serializer.Serialize(stream, obj);
				break;
			}

		}
	}
}
