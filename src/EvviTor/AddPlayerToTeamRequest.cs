/*
 * Serializable payload pairing a player id with a team id.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class AddPlayerToTeamRequest
    {
        public long PlayerId;
        public long TeamId;
    }
}
