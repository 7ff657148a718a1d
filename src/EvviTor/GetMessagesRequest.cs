/*
 * Serializable payload whose only field is a new-messages-only flag.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetMessagesRequest
    {
        public bool NewMessagesOnly;
    }
}
