/*
 * Serializable payload: chat id, a starting message id, and a result filter.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetChatMessagesRequest
    {
        public long ChatId;
        public long startMessageId;
        public ResultSetFilter Filter;
    }
}
