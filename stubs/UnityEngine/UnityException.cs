// Stand-in for Unity's UnityException (engine not available here).
using System;

namespace UnityEngine
{
	public class UnityException : SystemException
	{
	}
}
