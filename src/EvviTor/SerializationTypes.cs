/*
 * Three serialization formats with explicit values zero through two.
 */
namespace EvviTor
{
	public enum SerializationTypes
	{
		BinaryFormatter = 0,
		DataContractSerializer = 1,
		Xml = 2
	}
}
