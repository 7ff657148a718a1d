/*
 * Serializable payload: integer contest state, three only-mine flags, a preview flag, and a result
 * filter.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetContestsRequest
    {
        public int ContestState;
        public bool OnlyContestsCreatedByMe;
        public bool OnlyContestsIHaveEntered;
        public bool OnlyContestsIHaveVoted;
        public bool IncludePreviewBytes;
        public ResultSetFilter Filter;
    }
}
