/*
 * Serializable payload carrying preview data as a raw byte array.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetCourseDesignPreviewResponse
    {
        public byte[] PreviewBytes;
    }
}
