/*
 * Serializable payload: a ChatTypes value and a result set filter.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetPlayerChatsRequest
    {
        public ChatTypes ChatType;
        public ResultSetFilter Filter;
    }
}
