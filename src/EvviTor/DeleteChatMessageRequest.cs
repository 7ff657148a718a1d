/*
 * Serializable payload holding only the id of a chat message.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class DeleteChatMessageRequest
    {
        public long MessageId;
    }
}
