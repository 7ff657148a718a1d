/*
 * Serializable record of one error: caller-supplied text fields, device details, and optional
 * extra strings or bytes.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class ErrorInfo
    {
        public string Category;
        public string ScriptName;
        public string MethodName;
        public string Exception;
        public string Variables;
        public string DeviceModel;
        public string DeviceName;
        public string DeviceType;
        public string OperatingSystem;
        public string[] OtherInfo;
        public byte[] OtherInfoBytes;



        /// <summary>
        /// string.Format renders null fields as empty text and prints the two arrays by type name,
        /// such as System.String[], rather than by their contents.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[ErrorInfo Category={0}, ScriptName={1}, MethodName={2}, Exception={3}, Variables={4}, DeviceModel={5}, DeviceName={6}, DeviceType={7}, OperatingSystem={8}, OtherInfo={9}, OtherInfoBytes={10}]", Category, ScriptName, MethodName, Exception, Variables, DeviceModel, DeviceName, DeviceType, OperatingSystem, OtherInfo, OtherInfoBytes);
        }
    }
}
