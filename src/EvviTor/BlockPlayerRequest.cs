/*
 * Serializable payload: a player id, an inappropriate flag, and extra strings.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class BlockPlayerRequest
    {
        public long PlayerIdToBlock;
        public bool FlagAsInappropriate;
        public string[] OtherInfo;
    }
}
