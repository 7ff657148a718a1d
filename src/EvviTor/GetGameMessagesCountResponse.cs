/*
 * Serializable payload holding a message count, which ToString prints inside brackets.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetGameMessagesCountResponse
    {
        public int MessagesCount;



        public override string ToString()
        {
            return string.Format("[GetGameMessagesCountResponse MessagesCount={0}]", MessagesCount);
        }
    }
}
