/*
 * Serializable payload holding an array of player ids listed as added.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class AddPlayersToChatResponse
    {
        public long[] AddedPlayerIds;
    }
}
