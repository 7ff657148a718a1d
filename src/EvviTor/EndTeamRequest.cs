/*
 * Serializable payload: team id, reason text, and a Delete flag.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class EndTeamRequest
    {
        public long TeamId;
        public string Reason;
        public bool Delete;
    }
}
