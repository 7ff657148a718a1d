/*
 * Serializable payload: one team id and an array of player ids.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class DeletePlayersRequestsToJoinTeamRequest
    {
        public long TeamId;
        public long[] PlayerIds;
    }
}
