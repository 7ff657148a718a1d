/*
 * Serializable payload holding an array of horse id strings.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetHorsesSaleDataRequest
    {
        public string[] HorseIds;
    }
}
