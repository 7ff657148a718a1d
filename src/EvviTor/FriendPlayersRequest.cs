/*
 * Serializable payload holding an array of player ids to befriend.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class FriendPlayersRequest
    {
        public long[] PlayerIdsToMakeFriends;
    }
}
