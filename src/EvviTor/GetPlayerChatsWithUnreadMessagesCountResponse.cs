/*
 * Serializable payload holding an array of chat infos with unread message counts.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetPlayerChatsWithUnreadMessagesCountResponse
    {
        public ChatsWithUnreadMessagesCountInfo[] ChatsWithUnreadMessagesInfo;
    }
}
