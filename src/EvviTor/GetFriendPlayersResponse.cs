/*
 * Serializable payload holding an array of PlayerInfo objects named Friends.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetFriendPlayersResponse
    {
        public PlayerInfo[] Friends;
    }
}
