/*
 * Serializable payload holding one chat id, which ToString formats inside brackets.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class CreateChatResponse
    {
        public long ChatId;



        public override string ToString()
        {
            return string.Format("[CreateChatResponse ChatId={0}]", ChatId);
        }
    }
}
