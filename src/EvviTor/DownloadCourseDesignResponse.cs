/*
 * Serializable payload carrying course design XML as raw bytes.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class DownloadCourseDesignResponse
    {
        public byte[] CourseDesignXml;



        /// <summary>
        /// Prints only the byte count, 0 when the array is null, and never the contents.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[DownloadCourseDesignResponse CourseDesignXml bytes = {0}]", CourseDesignXml == null ? 0 : CourseDesignXml.Length);
        }
    }
}
