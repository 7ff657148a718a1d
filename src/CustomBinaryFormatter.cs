/*
 * Wraps one shared BinaryFormatter, set up once in the static constructor with simple assembly
 * names and a CustomizedBinder, and sets MONO_REFLECTION_SERIALIZER to yes before each Serialize
 * or Deserialize, ignoring any failure to set it.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Reflection;

public class CustomBinaryFormatter 
{
	private static BinaryFormatter fmt;
	static CustomBinaryFormatter()
	{
		fmt = new BinaryFormatter();
		fmt.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
		fmt.Binder = new CustomizedBinder();
		SetEnv();
	}
	
	public static void Serialize(Stream stream, object graph)
	{
		SetEnv();
		fmt.Serialize(stream, graph);		
	}
	
	public static object Deserialize(Stream stream)
	{
		SetEnv();
		return fmt.Deserialize(stream);
	}
	
	private static void SetEnv()
	{
		try
		{
			Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
		}
		catch
		{			
		}
	}	
}
