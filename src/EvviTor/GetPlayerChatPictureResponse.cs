/*
 * Serializable payload carrying chat picture data as a raw byte array.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetPlayerChatPictureResponse
    {
        public byte[] PictureBytes;
    }
}
