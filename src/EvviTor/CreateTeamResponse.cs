/*
 * Serializable payload holding one team id, which ToString formats inside brackets.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class CreateTeamResponse
    {
        public long TeamId;



        public override string ToString()
        {
            return string.Format("[CreateTeamResponse TeamId={0}]", TeamId);
        }
    }
}
