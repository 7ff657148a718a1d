/*
 * Serializable record pairing an arena's name with its type, printable for logs.
 */
using System;

[Serializable]
public class Arena
{
	public String name;
	public ArenaTypes type;
	
	public override string ToString ()
	{
		return string.Format ("[Arena name={0}, type={1}]", name, type);
	}
}
