using System;
using UnityEngine;

/**
 * Load and create grooming tools
 */
public class GroomingToolsFactory
{
    /**
	 * Load a grooming tool
	 * @param type Type of grooming tool
	 * @param name Name of grooming tool
     * @return instantiate game object
	 */
    public static GameObject LoadGroomingTool(GroomingToolsTypes type, string name)
    {
        string resourcePath = Paths.PathToBuiltInGroomingTool(type, name);
        Debug.Log(resourcePath);
        GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(resourcePath));
        gameObject.name = name;
        // The tag is the type name, so tools can be looked up by type. The object name is the
        // given name rather than the name Unity gives a clone.
        gameObject.tag = type.ToString();
        return gameObject;
    }
}
