/*
 * Serializable payload wrapping a single ContestEntry object in field Entry.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class EnterContestRequest
    {
        public ContestEntry Entry;
    }
}
