/*
 * Serializable payload wrapping one ContestInfo, the same shape as CreateContestRequest.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class CreatePrivateContestRequest
    {
        public ContestInfo Info;
    }
}
