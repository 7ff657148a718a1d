/*
 * Serializable payload wrapping a single TeamInfo object in field Team.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class CreateTeamRequest
    {
        public TeamInfo Team;
    }
}
