/*
 * Frames API requests and turns payloads back into objects. Serialize writes three space-padded
 * fixed-width header fields (token, method name, numeric serialization type). It then jumps to the
 * header length and appends the payload in one of three formats, returning header plus body as one
 * array. The deserializers pick the format by the same SerializationTypes value, so a reader must
 * use the type the writer used, and they never read or skip the header themselves.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;

namespace EvviTor
{
	/// <summary>
	/// Utility for serializing request XML.
	/// Request XML is made up of a number of standard fields and is used to communicate data to
	/// and from the api endpoint
	/// </summary>
	public class RequestXmlSerializer
	{
		/// <summary>
		/// Serialize common request data and the api payload to a xml packet to be written to the 
		/// endpoint
		/// </summary>
		public static byte[] Serialize (string token, string apiMethod, object obj, SerializationTypes serializationType)
		{
			byte[] bytes = null;

			using (Stream stream = new MemoryStream ()) {
				// Get the fixed header fields 
				WriteFixedLengthString (token, ApiConstants.TOKEN_FIELD_LENGTH, stream);
				WriteFixedLengthString (apiMethod, ApiConstants.API_METHOD_NAME_LENGTH, stream);
				WriteFixedLengthString (((int)serializationType).ToString (), ApiConstants.API_SERIALIZATION_TYPE_LENGTH, stream);
				// position the stream for the body

				stream.Seek (ApiConstants.API_HEADER_LENGTH, SeekOrigin.Begin);

				// An unrecognised serialization type leaves bytes null, and that null is returned.
				switch (serializationType) {
				case SerializationTypes.BinaryFormatter:
					// Write the actual object data
					// Actual serialisation happens here
					CustomBinaryFormatter.Serialize (stream, obj);

					// Get the bytes for the serialized object
					bytes = new byte[stream.Length];
					// Rewinding to 0 copies the header as well as the body into the result.
					stream.Seek (0, SeekOrigin.Begin);
					stream.Read (bytes, 0, bytes.Length);
					stream.Flush ();
					break;
				case SerializationTypes.DataContractSerializer:
					// Write the actual object data
					// Actual serialisation happens here
					CustomDataContractSerializer.Serialize (stream, obj);

					// Get the bytes for the serialized object
					bytes = new byte[stream.Length];
					stream.Seek (0, SeekOrigin.Begin);
					stream.Read (bytes, 0, bytes.Length);
					stream.Flush ();
					break;
				case SerializationTypes.Xml:
					// The serializer is built from obj's runtime type, so a null payload throws
					// here.
					XmlSerializer serializer = new XmlSerializer (obj.GetType ());

					// Actual serialisation happens here
					serializer.Serialize (stream, obj);

					// Get the bytes for the serialized object
					bytes = new byte[stream.Length];
					stream.Seek (0, SeekOrigin.Begin);
					stream.Read (bytes, 0, bytes.Length);
					stream.Flush ();
					break;
				}
			}

			return bytes;
		}

		/// <summary>
		/// Writes the string as UTF-8 bytes, padded with spaces or cut to the field length.
		/// </summary>
		static void WriteFixedLengthString (string str, int fieldLength, Stream stream)
		{
			// The field is always exactly fieldLength bytes: "abc" in a 5-byte field becomes "abc"
			// plus two spaces, and a longer string is cut at the byte count, not at a character
			// boundary.
			byte[] bytes = new byte[fieldLength];
			byte[] strbytes = Encoding.UTF8.GetBytes (str);
			byte pad = Encoding.UTF8.GetBytes (" ") [0];
			for (int i = 0; i < bytes.Length; i++) {
				if (i < strbytes.Length) {
					bytes [i] = strbytes [i];
				} else {
					bytes [i] = pad;
				}
			}
			stream.Write (bytes, 0, bytes.Length);
		}

		/// <summary>
		/// Same padding rule, but writes into buf from start, so buf needs at least start plus
		/// fieldLength bytes.
		/// </summary>
		static void WriteFixedLengthString (string str, int fieldLength, byte[] buf, int start)
		{
			byte[] strbytes = Encoding.UTF8.GetBytes (str);
			byte pad = Encoding.UTF8.GetBytes (" ") [0];
			for (int i = 0; i < fieldLength; i++) {
				if (i < strbytes.Length) {
					buf [start + i] = strbytes [i];
				} else {
					buf [start + i] = pad;
				}
			}
		}
	}


	/// <summary>
	/// Utility for deserializing request XML
	/// to its original object graph
	/// </summary>
	public class RequestXmlDeserializer
	{
		public static object Deserialize (Type objectType, byte[] xmlBytes, SerializationTypes serializationType)
		{
			object ret;
			// Reads the array from its first byte, so it must hold only the body.
			using (MemoryStream stream = new MemoryStream(xmlBytes)) {
				ret = Deserialize(objectType, stream, serializationType);
			}
			return ret;
		}

		/// <summary>
		/// Parses the incomming data from a request message
		/// and returns an object of the type specified.
		/// </summary>
		public static object Deserialize (Type objectType, Stream xmlBytesStream, SerializationTypes serializationType)
		{
			// Reads from the stream's current position; objectType is ignored for BinaryFormatter,
			// and an unrecognised type returns null.
			switch (serializationType) {
			case SerializationTypes.BinaryFormatter:
				object obj = CustomBinaryFormatter.Deserialize (xmlBytesStream);
				return obj;
			case SerializationTypes.DataContractSerializer:
				obj = CustomDataContractSerializer.Deserialize (xmlBytesStream, objectType);
				return obj;
			case SerializationTypes.Xml:
				using (XmlReader xmlReader = XmlReader.Create (xmlBytesStream)) {
					XmlSerializer ser = new XmlSerializer (objectType);

					object result = ser.Deserialize (xmlReader);
					return result;
				}
			default:
				return null;
			}
		}
	}
}
