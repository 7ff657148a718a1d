/*
 * Serializable payload wrapping a single CompetitionInfo object in field Info.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class CreateCompetitionRequest
    {
        public CompetitionInfo Info;
    }
}
