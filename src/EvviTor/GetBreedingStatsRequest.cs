/*
 * Serializable payload whose only field is a jagged object array.
 */
using System;

namespace EvviTor
{
    [Serializable]
    public class GetBreedingStatsRequest
    {
        public object[][] parameters;
    }
}
