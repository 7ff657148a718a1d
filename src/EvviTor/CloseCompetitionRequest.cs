/*
 * Serializable payload holding only a competition id as a long.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class CloseCompetitionRequest
    {
        public long CompetitionId;
    }
}
