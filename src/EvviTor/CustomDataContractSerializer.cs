/*
 * Wraps DataContractSerializer: Serialize uses obj's runtime type, so null obj throws; Deserialize
 * needs the expected type.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

namespace EvviTor
{
	public class CustomDataContractSerializer
	{
		public static void Serialize (Stream stream, object obj)
		{
			new DataContractSerializer (obj.GetType ()).WriteObject (stream, obj);
		}

		public static object Deserialize (Stream stream, Type objectType)
		{
			return new DataContractSerializer (objectType).ReadObject (stream);
		}
	}
}
