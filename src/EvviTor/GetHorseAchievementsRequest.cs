/*
 * Serializable payload: a horse id string and a result set filter.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetHorseAchievementsRequest
    {
        public string HorseId;
        public ResultSetFilter Filter;
    }
}
