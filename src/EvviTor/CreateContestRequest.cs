/*
 * Serializable payload wrapping a single ContestInfo object in field Info.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class CreateContestRequest
    {
        public ContestInfo Info;
    }
}
