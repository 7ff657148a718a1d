/*
 * Serializable payload holding only a contest id as a long.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetContestInfoRequest
    {
        public long ContestId;
    }
}
