/*
 * Serializable payload of chat messages plus the highest message id.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetChatMessagesResponse
    {
        public ChatMessage[] ChatMessages;
        public long MaxMessageId;



        public override string ToString()
        {
            // Prints only the message count, 0 for a null array, for example ChatMessages=3.
            return string.Format("[GetChatMessagesResponse ChatMessages={0}, MaxMessageId={1}]", ChatMessages != null ? ChatMessages.Length : 0, MaxMessageId);
        }
    }
}
