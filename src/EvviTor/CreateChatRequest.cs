/*
 * Serializable payload: chat type, a long id, a string id, a title, and extra strings.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class CreateChatRequest
    {
        public ChatTypes ChatType;
        public long LongId;
        public string GuidId;
        public string Title;
        public string[] OtherInfo;
    }
}
