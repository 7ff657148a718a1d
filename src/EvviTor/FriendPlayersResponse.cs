/*
 * Serializable class with no fields; only its type carries meaning.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class FriendPlayersResponse
    {
    }
}
