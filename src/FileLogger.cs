/*
 * Both logging methods have empty bodies, so calls to them have no effect; ListAsString joins each
 * item's ToString output, each followed by a newline.
 */
using System.Collections;


public class FileLogger
{
    public static void LogError(object s){}
    public static void LogWarning(object s){}

    public static string ListAsString(System.Collections.IEnumerable list)
    {
	    string returnString = string.Empty;
	    foreach (var item in list){
		    returnString += item.ToString() + "\n";
	    }
	return returnString;
    }
}
