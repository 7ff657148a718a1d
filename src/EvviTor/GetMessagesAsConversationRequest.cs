/*
 * Serializable payload: game type, other player id, and starting message id.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetMessagesAsConversationRequest
    {
        public int GameType;
        public long OtherPlayerId;
        public long StartMessageId;
    }
}
