/*
 * Serializable payload holding only a horse id, typed as a string.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class DeleteHorseRequest
    {
        public string HorseId;
    }
}
