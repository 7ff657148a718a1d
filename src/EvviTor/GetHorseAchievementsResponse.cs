/*
 * Serializable payload of a horse's competition and contest result arrays.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetHorseAchievementsResponse
    {
        public CompetitionResultExtended[] CompetitionResults;
        public ContestResult[] ContestResults;



        public override string ToString()
        {
            // Both arrays appear by type name, not by count or contents.
            return string.Format("[GetHorseAchievementsResponse CompetitionResults={0}, ContestResults={1}]", CompetitionResults, ContestResults);
        }
    }
}
