/*
 * Limits deserialization to types of the executing assembly. The stream's type name is looked up
 * only there, and the type must belong to it, as must the element type under any array, pointer or
 * reference and every generic argument. Otherwise a SerializationException is thrown.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Reflection;

sealed class CustomizedBinder : SerializationBinder 
{
	public override Type BindToType(string assemblyName, string typeName) 
	{
		Assembly assembly = Assembly.GetExecutingAssembly();
		Type type = Type.GetType(String.Format("{0}, {1}", typeName, assembly.FullName));
		if (type == null || !IsFromAssembly(type, assembly))
		{
			throw new SerializationException(String.Format("Type {0} from {1} is not allowed", typeName, assemblyName));
		}
		return type;
	}

	private static bool IsFromAssembly(Type type, Assembly assembly)
	{
		while (type.HasElementType)
		{
			type = type.GetElementType();
		}
		if (type.Assembly != assembly)
		{
			return false;
		}
		if (type.IsGenericType)
		{
			foreach (Type argument in type.GetGenericArguments())
			{
				if (!IsFromAssembly(argument, assembly))
				{
					return false;
				}
			}
		}
		return true;
	}
}
