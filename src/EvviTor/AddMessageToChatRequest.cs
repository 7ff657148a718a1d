/*
 * Serializable chat-message payload: target chat id, message text, and extra strings.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class AddMessageToChatRequest
    {
        public long ChatId;
        public string Message;
        public string[] OtherInfo;
    }
}
