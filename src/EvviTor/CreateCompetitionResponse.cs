/*
 * Serializable payload holding only a competition id as a long.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class CreateCompetitionResponse
    {
        public long CompetitionId;
    }
}
