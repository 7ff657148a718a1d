/*
 * Serializable payload holding an array of Message objects.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetGameMessagesResponse
    {
        public Message[] Messages;



        public override string ToString()
        {
            string str = "[GetGameMessagesResponse \r\n";
            // Messages must be non-null; each message's text is appended followed by CRLF.
            foreach (Message message in Messages)
            {
                str += message.ToString() + "\r\n";
            }
            str += "]";

            return str;
        }
    }
}
