/*
 * Serializable payload holding an array of ChatInfo objects named Chats.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetPlayerChatsResponse
    {
        public ChatInfo[] Chats;
    }
}
