/*
 * Serializable payload carrying portrait picture data as a byte array.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetHorsePortraitPictureResponse
    {
        public byte[] PortraitPicture;
    }
}
