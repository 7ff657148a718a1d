/*
 * Serializable payload naming a chat and the player ids for it.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class AddPlayersToChatRequest
    {
        public long ChatId;
        public long[] PlayerIds;
    }
}
