/*
 * Serializable payload: a picture embed id string and a preferred integer width.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetPlayerChatPictureRequest
    {
        public string PictureEmbedId;
        public int PreferredWidth;
    }
}
