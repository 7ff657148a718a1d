/*
 * Serializable payload holding only the id of a team.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class AskToJoinTeamRequest
    {
        public long TeamId;
    }
}
