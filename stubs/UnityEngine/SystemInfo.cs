// Stand-in for Unity's SystemInfo (engine not available here): a desktop device by default; settable by the start.
using System;

namespace UnityEngine
{
	public sealed class SystemInfo
	{
		public static DeviceType deviceType { get; set; } = DeviceType.Desktop;

		public static string deviceModel { get; set; } = "PC";

		public static string deviceName { get; set; } = Environment.MachineName;

		public static string operatingSystem { get; set; } = Environment.OSVersion.ToString();
	}
}
