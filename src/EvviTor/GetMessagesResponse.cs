/*
 * Serializable payload holding an array of Message objects.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetMessagesResponse
    {
        public Message[] Messages;



        public override string ToString()
        {
            string str = "[GetMessagesResponse \r\n";
            // Throws on a null Messages array; otherwise writes one CRLF-terminated line per
            // message.
            foreach (Message message in Messages)
            {
                str += message.ToString() + "\r\n";
            }
            str += "]";

            return str;
        }
    }
}
