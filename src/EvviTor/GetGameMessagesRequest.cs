/*
 * Serializable payload: integer game type and a new-messages-only flag.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetGameMessagesRequest
    {
        public int GameType;
        public bool NewMessagesOnly;
    }
}
