/*
 * Serializable payload carrying preview picture data as a byte array.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetHorsePreviewPictureResponse
    {
        public byte[] PreviewPicture;
    }
}
