/*
 * Serializable payload: competition id plus a flag for preview bytes.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetCompetitionInfoRequest
    {
        public long CompetitionId;
        public bool IncludePreviewBytes;
    }
}
