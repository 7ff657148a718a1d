/*
 * Serializable payload pairing a team id with a manager player id.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class ChangeTeamManagerRequest
    {
        public long TeamId;
        public long ManagerPlayerId;
    }
}
